/*
 * Declares the command side of the internal application workflow. Each action has one async method
 * that takes the application id, sometimes an assessment or follow-up id, and a command object.
 * Every method returns a Result of ApplicationWorkflowCommandResult, so callers handle success and
 * failure the same way for every action. Reject, archive, restore and unlink share one reason
 * command type, while each other method has a command type of its own.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Applications.Workflow;

public interface IApplicationWorkflowCommandService
{
    /// <summary>
    /// Works on the application as a whole, with no assessment or follow-up id.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> CompleteIntakeAsync(
        Guid id,
        CompleteApplicationIntakeCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Assignment targets the application; the methods after it take the id of a single assessment.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> AssignAssessmentsAsync(
        Guid id,
        AssignApplicationAssessmentsCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Draft saving and submission take the same pair of ids but separate command types, so their
    /// payloads can change independently.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> SaveAssessmentDraftAsync(
        Guid id,
        Guid assessmentId,
        SaveApplicationAssessmentDraftCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> SubmitAssessmentAsync(
        Guid id,
        Guid assessmentId,
        SubmitApplicationAssessmentCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Requesting and resolving clarification both address one assessment by id with their own
    /// command types.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> RequestAssessmentClarificationAsync(
        Guid id,
        Guid assessmentId,
        RequestApplicationAssessmentClarificationCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> ResolveAssessmentClarificationAsync(
        Guid id,
        Guid assessmentId,
        ResolveApplicationAssessmentClarificationCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Reopen, cancel, reassign and due-date changes each take the assessment id plus a command of
    /// their own type.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> ReopenAssessmentAsync(
        Guid id,
        Guid assessmentId,
        ReopenApplicationAssessmentCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> CancelAssessmentAsync(
        Guid id,
        Guid assessmentId,
        CancelApplicationAssessmentCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> ReassignAssessmentAsync(
        Guid id,
        Guid assessmentId,
        ReassignApplicationAssessmentCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> SetAssessmentDueDateAsync(
        Guid id,
        Guid assessmentId,
        SetApplicationAssessmentDueDateCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Recommendation and return for review act on the whole application, like intake.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> SubmitRecommendationAsync(
        Guid id,
        SubmitApplicationRecommendationCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> ReturnForReviewAsync(
        Guid id,
        ReturnApplicationForReviewCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Creation takes no follow-up id, while the follow-up methods below each need one.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> CreateFollowUpAsync(
        Guid id,
        CreateApplicationFollowUpCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Contact, receipt, review and cancellation each address one follow-up by id with a command of
    /// their own type.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> RecordFollowUpContactAsync(
        Guid id,
        Guid followUpId,
        RecordApplicationFollowUpContactCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> RecordFollowUpReceiptAsync(
        Guid id,
        Guid followUpId,
        RecordApplicationFollowUpReceiptCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> ReviewFollowUpAsync(
        Guid id,
        Guid followUpId,
        ReviewApplicationFollowUpCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> CancelFollowUpAsync(
        Guid id,
        Guid followUpId,
        CancelApplicationFollowUpCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// These four methods share ApplicationInternalReasonCommand, so a change to that type affects
    /// reject, archive, restore and unlink alike.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> RejectAsync(
        Guid id,
        ApplicationInternalReasonCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> ArchiveAsync(
        Guid id,
        ApplicationInternalReasonCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> RestoreAsync(
        Guid id,
        ApplicationInternalReasonCommand command,
        CancellationToken cancellationToken = default);

    Task<Result<ApplicationWorkflowCommandResult>> UnlinkAsync(
        Guid id,
        ApplicationInternalReasonCommand command,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Linking takes its own command type, unlike unlinking, which uses the shared reason command.
    /// </summary>
    Task<Result<ApplicationWorkflowCommandResult>> LinkApprovalCaseAsync(
        Guid id,
        LinkApplicationApprovalCaseCommand command,
        CancellationToken cancellationToken = default);
}
