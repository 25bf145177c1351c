using CertAdmin.Application.Authentication;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>The employee working the internal workflow: their roles, and whether workflow writes are on.</summary>
public sealed record ApplicationWorkflowQueueActor(
    int EmployeeId, bool IsSic, bool IsResearchLeader, bool IsProjectLeader, bool WritesEnabled)
{
    public static ApplicationWorkflowQueueActor For(CurrentEmployeeContext employee, bool enableNewWorkflow)
    {
        bool Has(string role) => employee.Roles.Contains(role, StringComparer.OrdinalIgnoreCase);
        return new ApplicationWorkflowQueueActor(
            employee.EmployeeId, Has("SIC-medarbeider"), Has("Forskningsleder"), Has("Prosjektleder"), enableNewWorkflow);
    }
}

/// <summary>What the actionability decision looks at: the workflow's stage, assignments, assessments and follow-ups.</summary>
public sealed record ApplicationWorkflowActionabilityState(
    ApplicationInternalWorkflowStage Stage,
    ApplicationStatus Status,
    DateTime? ArchivedAt,
    int? AssignedHeadOfResearchId,
    bool IsInitialized,
    bool HasActionableRecommendation,
    IReadOnlyList<ApplicationWorkflowAssessmentActionState> Assessments,
    IReadOnlyList<ApplicationWorkflowFollowUpActionState> FollowUps);

public sealed record ApplicationWorkflowAssessmentActionState(
    Guid AssessmentId, int ProjectLeaderId, ApplicationAssessmentState State, bool HasCompletedTask);

public sealed record ApplicationWorkflowFollowUpActionState(
    Guid FollowUpId, int CoordinatorEmployeeId, int TargetReviewerEmployeeId, ApplicationFollowUpState State);

/// <summary>
/// Which workflow capabilities an actor has on an application. Nothing while writes are off or the workflow
/// is not initialized. An archived application can only be restored, by SIC. SIC archives a closed one and
/// unlinks a completed one; on an open one SIC completes the intake, rejects, archives and runs the follow-ups
/// it coordinates (the target reviewer reviews them) and, once recommended, returns it for review or links or
/// creates the approval case. The assigned head of research assigns and steers the assessments and
/// recommends once an assessment is submitted and none is still open; a project leader works on their own
/// open assessment.
/// </summary>
public sealed record ApplicationWorkflowActionabilityDecision(IReadOnlySet<ApplicationWorkflowCapability> AllowedCapabilities)
{
    public static ApplicationWorkflowActionabilityDecision Evaluate(ApplicationWorkflowQueueActor actor, ApplicationWorkflowActionabilityState state)
    {
        var allowed = new HashSet<ApplicationWorkflowCapability>();
        void AllowIf(bool condition, params ApplicationWorkflowCapability[] capabilities)
        {
            if (condition)
            {
                allowed.UnionWith(capabilities);
            }
        }

        if (!actor.WritesEnabled || !state.IsInitialized)
        {
            return new(allowed);
        }

        if (state.ArchivedAt is not null)
        {
            AllowIf(actor.IsSic, ApplicationWorkflowCapability.Restore);
            return new(allowed);
        }

        var stage = state.Stage;
        var closed = stage is ApplicationInternalWorkflowStage.Completed or ApplicationInternalWorkflowStage.Rejected;
        AllowIf(actor.IsSic, ApplicationWorkflowCapability.Archive);
        AllowIf(actor.IsSic && stage == ApplicationInternalWorkflowStage.Completed, ApplicationWorkflowCapability.Unlink);
        if (closed)
        {
            return new(allowed);
        }

        AllowIf(actor.IsSic, ApplicationWorkflowCapability.Reject, ApplicationWorkflowCapability.CreateFollowUp);
        AllowIf(actor.IsSic && stage == ApplicationInternalWorkflowStage.Intake, ApplicationWorkflowCapability.CompleteIntake);
        AllowIf(actor.IsSic && stage == ApplicationInternalWorkflowStage.Decision, ApplicationWorkflowCapability.ReturnForReview);
        AllowIf(actor.IsSic && stage == ApplicationInternalWorkflowStage.Decision && state.HasActionableRecommendation,
            ApplicationWorkflowCapability.CreateApprovalCase, ApplicationWorkflowCapability.LinkApprovalCase);
        foreach (var followUp in state.FollowUps)
        {
            var coordinates = actor.IsSic && followUp.CoordinatorEmployeeId == actor.EmployeeId;
            AllowIf(coordinates && followUp.State == ApplicationFollowUpState.AwaitingApplicant,
                ApplicationWorkflowCapability.RecordFollowUpContact, ApplicationWorkflowCapability.RecordFollowUpReceipt);
            AllowIf(coordinates && followUp.State is ApplicationFollowUpState.AwaitingApplicant or ApplicationFollowUpState.AwaitingReview,
                ApplicationWorkflowCapability.CancelFollowUp);
            AllowIf(followUp.TargetReviewerEmployeeId == actor.EmployeeId && followUp.State == ApplicationFollowUpState.AwaitingReview,
                ApplicationWorkflowCapability.ReviewFollowUp);
        }

        if (stage != ApplicationInternalWorkflowStage.Assessment)
        {
            return new(allowed);
        }

        bool Any(ApplicationAssessmentState assessmentState) => state.Assessments.Any(a => a.State == assessmentState);
        var headOfResearch = actor.IsResearchLeader && state.AssignedHeadOfResearchId == actor.EmployeeId;
        AllowIf(headOfResearch, ApplicationWorkflowCapability.AssignAssessments);
        AllowIf(headOfResearch && Any(ApplicationAssessmentState.Open), ApplicationWorkflowCapability.ReassignAssessment);
        AllowIf(headOfResearch && (Any(ApplicationAssessmentState.Open) || Any(ApplicationAssessmentState.ClarificationRequested)),
            ApplicationWorkflowCapability.CancelAssessment, ApplicationWorkflowCapability.SetAssessmentDueDate);
        AllowIf(headOfResearch && Any(ApplicationAssessmentState.Submitted),
            ApplicationWorkflowCapability.RequestAssessmentClarification, ApplicationWorkflowCapability.ReopenAssessment);
        AllowIf(headOfResearch && Any(ApplicationAssessmentState.ClarificationRequested), ApplicationWorkflowCapability.ResolveAssessmentClarification);
        AllowIf(headOfResearch && Any(ApplicationAssessmentState.Submitted) && !Any(ApplicationAssessmentState.Open)
            && !Any(ApplicationAssessmentState.ClarificationRequested), ApplicationWorkflowCapability.SubmitRecommendation);
        AllowIf(actor.IsProjectLeader && state.Assessments.Any(a => a.ProjectLeaderId == actor.EmployeeId && a.State == ApplicationAssessmentState.Open),
            ApplicationWorkflowCapability.EditOwnAssessmentDraft, ApplicationWorkflowCapability.SubmitOwnAssessment);
        return new(allowed);
    }
}

/// <summary>The caller's query fills the workbench DTOs below.</summary>
public sealed record ApplicationWorkflowTaskDto(long Id, Guid? AssessmentId, ApplicationWorkflowTaskState State);

public sealed record ApplicationAssessmentDto(Guid Id, int ProjectLeaderId, ApplicationAssessmentState State);

public sealed record ApplicationRecommendationDto(int Version, ApplicationResearchRecommendationOutcome Outcome, bool IsValid);

public sealed record ApplicationWorkflowFollowUpDto(Guid Id, int CoordinatorEmployeeId, int TargetReviewerEmployeeId, ApplicationFollowUpState State);

/// <summary>An internal working file registered on a follow-up.</summary>
public sealed record ApplicationInternalAttachmentDto(
    Guid AttachmentId, Guid FollowUpId, string OriginalFileName, string ContentType, long SizeBytes, string SourceDescription);

/// <summary>A carried-out workflow command: what was done, by whom, when, and the reason or comment given.</summary>
public sealed record ApplicationInternalWorkflowEventDto(
    long Id, ApplicationWorkflowCapability Action, int ActorEmployeeId, string ActorName, string? Comment, DateTime CreatedAt);

/// <summary>A row of the workflow queue: the application, its stage, and the reader's task on it with its due date.</summary>
public sealed record ApplicationWorkflowQueueItemDto(
    Guid ApplicationId, string SubmissionNumber, string? CompanyName, string? ProductName, ApplicationInternalWorkflowStage Stage,
    ApplicationWorkflowTaskState? TaskState, DateTime? DueDate);
