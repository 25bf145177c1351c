/*
 * Immutable snapshot of one application's internal workflow: stage, version, current and waiting
 * tasks, assessments, recommendation, capabilities, follow-ups, attachments, history and
 * employees, plus initialization state. The property: target places Required on the generated
 * properties, so DataAnnotations validation treats every list as mandatory, while single nested
 * objects may be null.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Features.Applications.Policies;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// Parameters after InitializationDiagnostic have defaults, so callers may omit them: Status then
/// takes the enum's zero value, ArchivedAt, AssignedHeadOfResearchId and IntakeChecks are null, and
/// CurrentEmployeeId and EvidenceVersion are 0.
/// </summary>
public sealed record ApplicationWorkflowDetailDto(
    Guid ApplicationId,
    ApplicationInternalWorkflowStage Stage,
    int WorkflowVersion,
    ApplicationWorkflowTaskDto? CurrentTask,
    [property: Required] IReadOnlyList<ApplicationWorkflowTaskDto> Tasks,
    [property: Required] IReadOnlyList<ApplicationAssessmentDto> Assessments,
    ApplicationRecommendationDto? CurrentRecommendation,
    [property: Required] IReadOnlyList<ApplicationWorkflowCapabilityDto> Capabilities,
    [property: Required] IReadOnlyList<ApplicationWorkflowTaskDto> WaitingWork,
    ApplicationWorkflowReviewedDataDto? ReviewedData,
    [property: Required] IReadOnlyList<ApplicationWorkflowFollowUpDto> FollowUps,
    [property: Required] IReadOnlyList<ApplicationInternalAttachmentDto> InternalAttachments,
    [property: Required] IReadOnlyList<ApplicationInternalWorkflowEventDto> History,
    [property: Required] IReadOnlyList<ApplicationWorkflowEmployeeDto> Employees,
    bool IsInitialized,
    string? InitializationDiagnostic,
    ApplicationStatus Status = default,
    DateTime? ArchivedAt = null,
    int? AssignedHeadOfResearchId = null,
    int CurrentEmployeeId = 0,
    int EvidenceVersion = 0,
    ApplicationIntakeCheckResult? IntakeChecks = null);
