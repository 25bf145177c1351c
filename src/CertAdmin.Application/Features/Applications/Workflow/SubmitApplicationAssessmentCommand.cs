/*
 * Carries an assessment submission with its outcome, rationale and evidence.
 */
using CertAdmin.Domain.Utility;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// Required on EvidenceIds rejects only null, so an empty list still passes validation.
/// </summary>
public sealed record SubmitApplicationAssessmentCommand(
    [property: Required] ApplicationAssessmentCommandMetadata Metadata,
    ApplicationAssessmentOutcome Outcome,
    string Rationale,
    string? Conditions,
    [property: Required] IReadOnlyList<Guid> EvidenceIds);
