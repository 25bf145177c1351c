/*
 * Immutable command records carry the inputs for application workflow actions: submitting a
 * research recommendation, returning an application for review, creating or cancelling a
 * follow-up, and giving an internal reason.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// The property: target puts Required on the generated properties, so DataAnnotations validation
/// rejects null values there, but an empty list or dictionary still passes.
/// </summary>
public sealed record SubmitApplicationRecommendationCommand(
    [property: Required] ApplicationWorkflowCommandMetadata Metadata,
    ApplicationResearchRecommendationOutcome Outcome,
    string Summary,
    string? Conditions,
    [property: Required] IReadOnlyList<Guid> IncludedAssessmentSubmissionIds,
    [property: Required] IReadOnlyDictionary<Guid, string> ExcludedAssignments,
    int ExpectedEvidenceVersion,
    bool ConditionsAcknowledged);

public sealed record ReturnApplicationForReviewCommand(
    [property: Required] ApplicationWorkflowCommandMetadata Metadata,
    string Reason,
    [property: Required] IReadOnlyList<Guid> AssessmentIds);

/// <summary>
/// The three trailing contact parameters default to null, so callers may leave them out.
/// </summary>
public sealed record CreateApplicationFollowUpCommand(
    [property: Required] ApplicationWorkflowCommandMetadata Metadata,
    string Question,
    int TargetReviewerId,
    [property: Required] IReadOnlyList<Guid> AffectedAssessmentIds,
    DateTime? NextFollowUpDate,
    string? ContactChannel = null,
    DateTime? ContactedAt = null,
    string? ContactReference = null);

public sealed record CancelApplicationFollowUpCommand(
    ApplicationWorkflowCommandMetadata Metadata,
    int ExpectedFollowUpVersion,
    string? Reason);

public sealed record ApplicationInternalReasonCommand(
    ApplicationWorkflowCommandMetadata Metadata,
    string Reason);
