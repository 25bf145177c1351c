/*
 * Holds one submitted assessment as an immutable record: its outcome, optional rationale and
 * conditions, evidence identifiers and submission time.
 */
using CertAdmin.Domain.Utility;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// The property target puts Required on the generated EvidenceIds property, so data-annotation
/// validation rejects null there, while an empty list passes.
/// </summary>
public sealed record ApplicationAssessmentSubmissionDto(
    Guid Id,
    Guid AssessmentId,
    int ProjectLeaderId,
    int Revision,
    ApplicationAssessmentOutcome Outcome,
    string? Rationale,
    string? Conditions,
    [property: Required] IReadOnlyList<Guid> EvidenceIds,
    DateTime SubmittedAt
);
