/*
 * Pairs two records, one raising a clarification question and one resolving it.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed record RequestApplicationAssessmentClarificationCommand(
    [property: Required] ApplicationAssessmentCommandMetadata Metadata,
    string Question,
    DateTime? NextReviewDate);

/// <summary>
/// ResumeAssessment is a plain flag carried alongside the resolution text.
/// </summary>
public sealed record ResolveApplicationAssessmentClarificationCommand(
    [property: Required] ApplicationAssessmentCommandMetadata Metadata,
    string Resolution,
    bool ResumeAssessment);
