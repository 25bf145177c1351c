/*
 * Each public command packs its checks and its domain call into a delegate and hands it to the
 * shared RunAsync. RunAsync resolves the current employee, loads the detail under that employee's
 * read scope, and works out whether the capability is granted before running the delegate inside
 * the repository's locked execution. Delegates return the employee ids to e-mail; RunAsync drops
 * the actor from that list, sends notices only for commands that were not replayed, and then
 * reloads the detail. Validation and permission failures are thrown as the private Refusal so they
 * can abort inside the lock and be turned back into a Result outside it, while
 * ApplicationWorkflowException becomes a conflict.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Applications.Processing;
using CertAdmin.Domain.Model;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// Runs the internal workflow's commands under the application's lock. Writes are refused while the new
/// workflow is off. A client operation that was already carried out answers with its version again, marked
/// replayed; otherwise the command needs its capability (<see cref="ApplicationWorkflowActionabilityDecision"/>)
/// and the workflow version it expects, its targets are checked, and the domain carries it out. Whoever the
/// command gives a task is e-mailed, and the result carries the decorated detail.
/// </summary>
public sealed class ApplicationWorkflowCommandService(
    IApplicationWorkflowRepository repository,
    IApplicationWorkflowQuery query,
    IApplicationWorkflowReferenceQuery references,
    IApplicationReviewWorkflowRepository eligibility,
    IApplicantAccountRepository applicantAccounts,
    ApplicationWorkflowTaskNotificationService notifications,
    ICurrentEmployeeResolver employeeResolver,
    IOptions<ApplicationInternalWorkflowOptions> options,
    TimeProvider timeProvider) : IApplicationWorkflowCommandService
{
    /// <summary>
    /// Every change gets the locked submission and workflow, the acting employee's id and one UTC
    /// time taken per command, and returns the employee ids to e-mail; an empty collection means no
    /// notice.
    /// </summary>
    private delegate Task<IReadOnlyCollection<int>> WorkflowChange(
        ApplicationSubmission submission, ApplicationInternalWorkflow workflow, int actorId, DateTime now, CancellationToken cancellationToken);

    /// <summary>
    /// One shared empty list, used by every change that notifies nobody and as the notify list of a
    /// replayed command.
    /// </summary>
    private static readonly IReadOnlyCollection<int> NobodyToNotify = [];

    public Task<Result<ApplicationWorkflowCommandResult>> CompleteIntakeAsync(Guid id, CompleteApplicationIntakeCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.CompleteIntake, async (_, workflow, _, _, token) =>
        {
            // An id that is not among the research leaders, including when the list is empty, is
            // refused as a validation failure on HeadOfResearchId before the workflow is touched.
            if (!(await references.ResearchLeadersAsync(token)).Any(leader => leader.EmployeeId == command.HeadOfResearchId))
            {
                throw Invalid(nameof(command.HeadOfResearchId), "The head of research is not eligible.");
            }

            // The company lookup runs only when a company id is given; with a null id the reviewed
            // name and organisation number still go into the reviewed data unchecked.
            if (command.ReviewedCompanyId is int companyId && !await references.CompanyExistsAsync(companyId, token))
            {
                throw Invalid(nameof(command.ReviewedCompanyId), "The company was not found.");
            }

            workflow.CompleteIntake(command.HeadOfResearchId, new ApplicationReviewedData(
                command.ReviewedCompanyId, command.ReviewedCompanyName, command.ReviewedCompanyOrganizationNumber, command.ReviewedClassification,
                command.ReviewedProductType, command.ReviewedProductGroupIds, command.ReviewedApprovalTypeId), command.Reason);
            // Only the chosen head of research is notified, and RunAsync drops that id again when
            // it is the actor.
            return [command.HeadOfResearchId];
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> AssignAssessmentsAsync(Guid id, AssignApplicationAssessmentsCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.AssignAssessments, async (_, workflow, actorId, _, token) =>
        {
            // An empty assignment list is refused here, before the eligibility query runs.
            if (command.Assignments.Count == 0)
            {
                throw Invalid(nameof(command.Assignments), "At least one assessment must be assigned.");
            }

            // The actor's id is passed as the head of research whose group bounds eligibility, so
            // each assigned leader must belong to the acting employee's group.
            await RequireEligibleProjectLeadersAsync(actorId, command.Assignments.Select(a => a.ProjectLeaderId), nameof(command.Assignments), token);
            var assigned = workflow.AssignAssessments(
                command.Assignments.Select(a => (a.ProjectLeaderId, a.SubjectArea, a.Question, a.IsRequired, a.DueDate)), command.Reason);
            // The notify list comes from the assessments the domain returns, not from the
            // command's list.
            return [.. assigned.Select(a => a.ProjectLeaderId)];
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> SaveAssessmentDraftAsync(Guid id, Guid assessmentId, SaveApplicationAssessmentDraftCommand command, CancellationToken cancellationToken = default) =>
        RunAssessmentAsync(id, assessmentId, command.Metadata, ApplicationWorkflowCapability.EditOwnAssessmentDraft, (_, assessment, actorId, _) =>
        {
            // A draft save notifies nobody; the assessment was already loaded at its expected
            // version by RunAssessmentAsync.
            assessment.SaveDraft(actorId, command.Rationale, command.Conditions, command.EvidenceIds);
            return NobodyToNotify;
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> SubmitAssessmentAsync(Guid id, Guid assessmentId, SubmitApplicationAssessmentCommand command, CancellationToken cancellationToken = default) =>
        RunAssessmentAsync(id, assessmentId, command.Metadata, ApplicationWorkflowCapability.SubmitOwnAssessment, (workflow, assessment, actorId, now) =>
        {
            var rationale = Required(command.Rationale, nameof(command.Rationale));
            // Enum.IsDefined refuses outcome values cast from integers that match no named member
            // of the enum.
            if (!Enum.IsDefined(command.Outcome))
            {
                throw Invalid(nameof(command.Outcome), "The outcome is invalid.");
            }

            workflow.SubmitAssessment(assessment, actorId, command.Outcome, rationale, command.Conditions, command.EvidenceIds, now);
            // Notify gives an empty list when no head of research is assigned, so the submission
            // then e-mails nobody.
            return Notify(workflow.AssignedHeadOfResearchId);
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> RequestAssessmentClarificationAsync(Guid id, Guid assessmentId, RequestApplicationAssessmentClarificationCommand command, CancellationToken cancellationToken = default) =>
        RunAssessmentAsync(id, assessmentId, command.Metadata, ApplicationWorkflowCapability.RequestAssessmentClarification, (_, assessment, _, _) =>
        {
            assessment.RequestClarification(Required(command.Question, nameof(command.Question)), command.NextReviewDate);
            return [assessment.ProjectLeaderId];
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> ResolveAssessmentClarificationAsync(Guid id, Guid assessmentId, ResolveApplicationAssessmentClarificationCommand command, CancellationToken cancellationToken = default) =>
        RunAssessmentAsync(id, assessmentId, command.Metadata, ApplicationWorkflowCapability.ResolveAssessmentClarification, (_, assessment, _, _) =>
        {
            assessment.ResolveClarification(Required(command.Resolution, nameof(command.Resolution)), command.ResumeAssessment);
            // The project leader is notified only when the resolution resumes the assessment.
            return command.ResumeAssessment ? [assessment.ProjectLeaderId] : NobodyToNotify;
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> ReopenAssessmentAsync(Guid id, Guid assessmentId, ReopenApplicationAssessmentCommand command, CancellationToken cancellationToken = default) =>
        RunAssessmentAsync(id, assessmentId, command.Metadata, ApplicationWorkflowCapability.ReopenAssessment, (workflow, assessment, _, _) =>
        {
            // The reason is required, and the project leader of the reopened assessment is
            // notified.
            workflow.ReopenAssessment(assessment, Required(command.Reason, nameof(command.Reason)), command.DueDate);
            return [assessment.ProjectLeaderId];
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> CancelAssessmentAsync(Guid id, Guid assessmentId, CancelApplicationAssessmentCommand command, CancellationToken cancellationToken = default) =>
        RunAssessmentAsync(id, assessmentId, command.Metadata, ApplicationWorkflowCapability.CancelAssessment, (_, assessment, _, _) =>
        {
            assessment.Cancel(Required(command.Reason, nameof(command.Reason)));
            return NobodyToNotify;
        }, cancellationToken);

    /// <summary>
    /// Not routed through RunAssessmentAsync because its change must await the eligibility check;
    /// it unpacks the metadata itself and loads the assessment inside the change.
    /// </summary>
    public Task<Result<ApplicationWorkflowCommandResult>> ReassignAssessmentAsync(Guid id, Guid assessmentId, ReassignApplicationAssessmentCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata.ExpectedWorkflowVersion, command.Metadata.ClientOperationId, ApplicationWorkflowCapability.ReassignAssessment,
            async (_, workflow, actorId, _, token) =>
            {
                // The reason is checked first, so a blank reason fails before the eligibility
                // query.
                var reason = Required(command.Reason, nameof(command.Reason));
                await RequireEligibleProjectLeadersAsync(actorId, [command.NewProjectLeaderId], nameof(command.NewProjectLeaderId), token);
                // The assessment is loaded at its expected version only after the new leader
                // passed the eligibility check.
                workflow.ReassignAssessment(workflow.Assessment(assessmentId, command.Metadata.ExpectedAssessmentVersion),
                    command.NewProjectLeaderId, reason, command.DueDate);
                // Only the new project leader is e-mailed; the previous one is not in the list.
                return [command.NewProjectLeaderId];
            }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> SetAssessmentDueDateAsync(Guid id, Guid assessmentId, SetApplicationAssessmentDueDateCommand command, CancellationToken cancellationToken = default) =>
        RunAssessmentAsync(id, assessmentId, command.Metadata, ApplicationWorkflowCapability.SetAssessmentDueDate, (workflow, assessment, _, _) =>
        {
            workflow.SetAssessmentDueDate(assessment, Required(command.Reason, nameof(command.Reason)), command.DueDate);
            return NobodyToNotify;
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> SubmitRecommendationAsync(Guid id, SubmitApplicationRecommendationCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.SubmitRecommendation, (_, workflow, _, now, _) =>
        {
            var summary = Required(command.Summary, nameof(command.Summary));
            if (!Enum.IsDefined(command.Outcome))
            {
                throw Invalid(nameof(command.Outcome), "The outcome is invalid.");
            }

            // Outcome and trimmed summary go to the domain together with the expected evidence
            // version and the acknowledgement flag; nobody is notified.
            workflow.SubmitRecommendation(command.Outcome, summary, command.Conditions, command.IncludedAssessmentSubmissionIds,
                command.ExcludedAssignments, command.ExpectedEvidenceVersion, command.ConditionsAcknowledged, now);
            return Task.FromResult(NobodyToNotify);
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> ReturnForReviewAsync(Guid id, ReturnApplicationForReviewCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.ReturnForReview, (_, workflow, _, _, _) =>
        {
            workflow.ReturnForReview(Required(command.Reason, nameof(command.Reason)), command.AssessmentIds);
            // Leaders are taken from the workflow's assessments whose id is in the command, one
            // per match; ids matching no assessment add nobody.
            var reopenedLeaders = workflow.Assessments.Where(a => command.AssessmentIds.Contains(a.Id)).Select(a => a.ProjectLeaderId);
            // The head of research, when assigned, comes first, followed by each reopened
            // assessment's leader.
            return Task.FromResult<IReadOnlyCollection<int>>([.. Notify(workflow.AssignedHeadOfResearchId), .. reopenedLeaders]);
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> CreateFollowUpAsync(Guid id, CreateApplicationFollowUpCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.CreateFollowUp, async (_, workflow, actorId, now, token) =>
        {
            var question = Required(command.Question, nameof(command.Question));
            // The target reviewer must pass IsActiveSicAsync, or the command is refused on
            // TargetReviewerId.
            if (!await references.IsActiveSicAsync(command.TargetReviewerId, token))
            {
                throw Invalid(nameof(command.TargetReviewerId), "The target reviewer is not an active SIC employee.");
            }

            // A contact is recorded only when a channel is given, and a missing contact time
            // defaults to now. A blank channel skips the contact even when ContactedAt is set. A
            // future ContactedAt fails here, before the follow-up is created.
            var contactedAt = string.IsNullOrWhiteSpace(command.ContactChannel) ? (DateTime?)null : RequirePast(command.ContactedAt ?? now, now);
            var followUp = workflow.CreateFollowUp(actorId, question, command.TargetReviewerId, command.AffectedAssessmentIds, command.NextFollowUpDate);
            if (contactedAt is not null)
            {
                // The channel is trimmed here because it did not pass through Required, and a null
                // reference becomes an empty string.
                followUp.RecordContact(command.ContactChannel!.Trim(), contactedAt.Value, command.ContactReference ?? string.Empty, command.NextFollowUpDate);
            }

            return [command.TargetReviewerId];
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> RecordFollowUpContactAsync(Guid id, Guid followUpId, RecordApplicationFollowUpContactCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.RecordFollowUpContact, (_, workflow, actorId, now, _) =>
        {
            var channel = Required(command.Channel, nameof(command.Channel));
            RequirePast(command.ContactedAt, now);
            // Only the date parts are compared, so a next follow-up on the contact's own day
            // passes even if the contact was later that day.
            if (command.NextFollowUpDate.Date < command.ContactedAt.Date)
            {
                throw Invalid(nameof(command.NextFollowUpDate), "The next follow-up date must be on or after the contact date.");
            }

            // Coordinated loads the follow-up at its expected version and refuses with Forbidden
            // unless the actor coordinates it.
            Coordinated(workflow, followUpId, command.ExpectedFollowUpVersion, actorId)
                .RecordContact(channel, command.ContactedAt, command.ContactReference, command.NextFollowUpDate);
            return Task.FromResult(NobodyToNotify);
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> RecordFollowUpReceiptAsync(Guid id, Guid followUpId, RecordApplicationFollowUpReceiptCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.RecordFollowUpReceipt, (_, workflow, actorId, now, _) =>
        {
            var channel = Required(command.Channel, nameof(command.Channel));
            var followUp = Coordinated(workflow, followUpId, command.ExpectedFollowUpVersion, actorId);
            // The contact time must not be in the future; after the receipt the follow-up's target
            // reviewer is notified.
            workflow.RecordFollowUpReceipt(followUp, channel, RequirePast(command.ContactedAt, now), command.ContactReference,
                command.ReceiptNote, command.InternalAttachmentIds);
            return Task.FromResult<IReadOnlyCollection<int>>([followUp.TargetReviewerEmployeeId]);
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> ReviewFollowUpAsync(Guid id, Guid followUpId, ReviewApplicationFollowUpCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.ReviewFollowUp, (_, workflow, actorId, _, _) =>
        {
            // Review does not go through Coordinated, so any actor granted the capability may
            // review.
            var followUp = workflow.FollowUp(followUpId, command.ExpectedFollowUpVersion);
            followUp.Review(actorId, command.Sufficient, Required(command.Reason, nameof(command.Reason)), command.NextFollowUpDate);
            // An insufficient review sends the follow-up back to its coordinator, who is notified;
            // a sufficient one notifies nobody.
            return Task.FromResult(command.Sufficient ? NobodyToNotify : [followUp.CoordinatorEmployeeId]);
        }, cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> CancelFollowUpAsync(Guid id, Guid followUpId, CancelApplicationFollowUpCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.CancelFollowUp, (_, workflow, actorId, _, _) =>
        {
            // Only the coordinator may cancel, and the reason goes to the domain as given, without
            // Required.
            Coordinated(workflow, followUpId, command.ExpectedFollowUpVersion, actorId).Cancel(command.Reason);
            return Task.FromResult(NobodyToNotify);
        }, cancellationToken);

    /// <summary>
    /// Reject, Archive, Restore and Unlink share RunWithReasonAsync: the reason is required and
    /// trimmed and nobody is notified; of the four, only Archive uses the command time.
    /// </summary>
    public Task<Result<ApplicationWorkflowCommandResult>> RejectAsync(Guid id, ApplicationInternalReasonCommand command, CancellationToken cancellationToken = default) =>
        RunWithReasonAsync(id, command, ApplicationWorkflowCapability.Reject, (workflow, reason, _) => workflow.Reject(reason), cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> ArchiveAsync(Guid id, ApplicationInternalReasonCommand command, CancellationToken cancellationToken = default) =>
        RunWithReasonAsync(id, command, ApplicationWorkflowCapability.Archive, (workflow, reason, now) => workflow.Archive(reason, now), cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> RestoreAsync(Guid id, ApplicationInternalReasonCommand command, CancellationToken cancellationToken = default) =>
        RunWithReasonAsync(id, command, ApplicationWorkflowCapability.Restore, (workflow, reason, _) => workflow.Restore(reason), cancellationToken);

    public Task<Result<ApplicationWorkflowCommandResult>> UnlinkAsync(Guid id, ApplicationInternalReasonCommand command, CancellationToken cancellationToken = default) =>
        RunWithReasonAsync(id, command, ApplicationWorkflowCapability.Unlink, (workflow, reason, _) => workflow.Unlink(reason), cancellationToken);

    /// <summary>
    /// Links an existing approval case: it must exist and match the reviewed approval type and company; the
    /// applicant's login is then linked to the approval holder.
    /// </summary>
    public Task<Result<ApplicationWorkflowCommandResult>> LinkApprovalCaseAsync(Guid id, LinkApplicationApprovalCaseCommand command, CancellationToken cancellationToken = default) =>
        RunAsync(id, command.Metadata, ApplicationWorkflowCapability.LinkApprovalCase, async (submission, workflow, _, _, token) =>
        {
            // A missing approval is a validation failure on ApprovalId, not a not-found result.
            var approval = await references.GetApprovalAsync(command.ApprovalId, token)
                ?? throw Invalid(nameof(command.ApprovalId), "The approval was not found.");
            var reviewed = workflow.ReviewedData;
            // Each side is compared only when the reviewed data holds it: with no reviewed data,
            // or a null type and company, any approval matches. A reviewed company of 7 against a
            // holder of 9 is refused, and so is a reviewed company against an approval with no
            // holder.
            if ((reviewed?.ApprovalTypeId is { } approvalTypeId && approvalTypeId != approval.ApprovalTypeId)
                || (reviewed?.CompanyId is int companyId && companyId != approval.HolderId))
            {
                throw Invalid(nameof(command.ApprovalId), "The approval does not match the reviewed approval type and company.");
            }

            workflow.LinkApprovalCase(approval.Id, command.ExpectedRecommendationVersion, command.ConditionsAcknowledged);
            // The applicant's account is linked only when the approval has a holder, and only
            // after the domain accepted the link.
            if (approval.HolderId is int holderId)
            {
                await applicantAccounts.LinkProductApplicantAsync(submission, holderId, token);
            }

            return NobodyToNotify;
        }, cancellationToken);

    /// <summary>
    /// RunWithReasonAsync wraps a synchronous change that needs only the workflow, the required
    /// trimmed reason and the command time.
    /// </summary>
    private Task<Result<ApplicationWorkflowCommandResult>> RunWithReasonAsync(
        Guid id, ApplicationInternalReasonCommand command, ApplicationWorkflowCapability capability,
        Action<ApplicationInternalWorkflow, string, DateTime> change, CancellationToken cancellationToken) =>
        RunAsync(id, command.Metadata, capability, (_, workflow, _, now, _) =>
        {
            change(workflow, Required(command.Reason, nameof(command.Reason)), now);
            return Task.FromResult(NobodyToNotify);
        }, cancellationToken);

    /// <summary>
    /// RunAssessmentAsync loads the target assessment at the expected assessment version, inside
    /// the lock and before the change runs; a synchronous change's result is wrapped as a completed
    /// task.
    /// </summary>
    private Task<Result<ApplicationWorkflowCommandResult>> RunAssessmentAsync(
        Guid id, Guid assessmentId, ApplicationAssessmentCommandMetadata metadata, ApplicationWorkflowCapability capability,
        Func<ApplicationInternalWorkflow, ApplicationAssessment, int, DateTime, IReadOnlyCollection<int>> change, CancellationToken cancellationToken) =>
        RunAsync(id, metadata.ExpectedWorkflowVersion, metadata.ClientOperationId, capability, (_, workflow, actorId, now, _) =>
            Task.FromResult(change(workflow, workflow.Assessment(assessmentId, metadata.ExpectedAssessmentVersion), actorId, now)), cancellationToken);

    /// <summary>
    /// Unpacks the metadata's expected version and client operation id for the main RunAsync.
    /// </summary>
    private Task<Result<ApplicationWorkflowCommandResult>> RunAsync(
        Guid id, ApplicationWorkflowCommandMetadata metadata, ApplicationWorkflowCapability capability, WorkflowChange change, CancellationToken cancellationToken) =>
        RunAsync(id, metadata.ExpectedWorkflowVersion, metadata.ClientOperationId, capability, change, cancellationToken);

    private async Task<Result<ApplicationWorkflowCommandResult>> RunAsync(
        Guid id, int? expectedWorkflowVersion, Guid clientOperationId, ApplicationWorkflowCapability capability, WorkflowChange change,
        CancellationToken cancellationToken)
    {
        // The switch is checked first, so no employee or detail lookup runs while writes are off.
        if (!options.Value.EnableNewWorkflow)
        {
            return Result.Forbidden<ApplicationWorkflowCommandResult>("Internal workflow writes are disabled.");
        }

        // A failed employee resolution is passed through unchanged.
        var resolution = await employeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<ApplicationWorkflowCommandResult>.Failed(failed.Failure);
        }

        // A resolved caller who is not an employee is forbidden.
        if (resolution.Value.Employee is not { } employee)
        {
            return Result.Forbidden<ApplicationWorkflowCommandResult>("Employee access is required.");
        }

        var scope = ApplicationReadAccessScope.For(employee);
        // The detail is read under the employee's scope; a null result is answered as not found
        // before any lock is taken.
        var detail = await query.GetDetailAsync(id, scope, cancellationToken);
        if (detail is null)
        {
            return Result.NotFound<ApplicationWorkflowCommandResult>("The requested resource was not found.");
        }

        // The capability is decided from the detail read before the lock; a capability with no
        // entry, or with Allowed false, counts as not allowed.
        var allowed = ApplicationWorkflowReadService.Decorate(detail, employee, true).Capabilities
            .Any(granted => granted.Capability == capability && granted.Allowed);
        (int Version, bool Replayed, IReadOnlyCollection<int> Notify) outcome;
        try
        {
            outcome = await repository.ExecuteLockedAsync(id, async (submission, workflow, token) =>
            {
                // Replay is checked before capability and version, so a retried operation that
                // already ran answers with its recorded version even if its capability or the
                // workflow has since changed.
                if (workflow.VersionAfter(clientOperationId) is int version)
                {
                    return (version, true, NobodyToNotify);
                }

                // A denied capability is thrown inside the lock so it aborts the locked execution
                // with no change.
                if (!allowed)
                {
                    throw new Refusal(new ResultFailure.ForbiddenFailure("This action is unavailable for the current task, role, or evidence."));
                }

                // A null expected version skips this check; an expected 4 against a current 5 ends
                // as a conflict.
                if (expectedWorkflowVersion is int expected && expected != workflow.WorkflowVersion)
                {
                    throw new ApplicationWorkflowException("The application workflow changed before this action was completed. Refresh and try again.");
                }

                var notify = await change(submission, workflow, employee.EmployeeId, timeProvider.GetUtcNow().UtcDateTime, token);
                // Commit records the client operation id and gives the new version, which a later
                // replay of the same id answers with.
                return (workflow.Commit(clientOperationId), false, notify);
            }, cancellationToken);
        }
        catch (Refusal refusal)
        {
            // A Refusal carries its own failure, validation or forbidden, out of the lock.
            return new Result<ApplicationWorkflowCommandResult>.Failed(refusal.Failure);
        }
        catch (ApplicationWorkflowException exception)
        {
            // Domain rule breaks become conflicts carrying the exception's message.
            return Result.Conflict<ApplicationWorkflowCommandResult>(exception.Message);
        }

        if (!outcome.Replayed)
        {
            // The actor is removed before sending: notify ids 12, 7 and 12 with actor 7 leave 12
            // and 12.
            await notifications.NotifyAsync(id, [.. outcome.Notify.Where(employeeId => employeeId != employee.EmployeeId)], cancellationToken);
        }

        // The detail is read again to show the state after the command; if that read gives null,
        // the detail from before is used.
        var current = await query.GetDetailAsync(id, scope, cancellationToken) ?? detail;
        return Result.Success(new ApplicationWorkflowCommandResult(
            id, outcome.Version, $"{id:N}:{outcome.Version}", outcome.Replayed, ApplicationWorkflowReadService.Decorate(current, employee, true)));
    }

    /// <summary>
    /// Callers pass the actor as headOfResearchId; the eligible leader ids are gathered into a set,
    /// and All is true for an empty sequence.
    /// </summary>
    private async Task RequireEligibleProjectLeadersAsync(int headOfResearchId, IEnumerable<int> projectLeaderIds, string field, CancellationToken cancellationToken)
    {
        var eligible = (await eligibility.GetEligibleProjectLeadersAsync(headOfResearchId, cancellationToken)).Select(leader => leader.EmployeeId).ToHashSet();
        if (!projectLeaderIds.All(eligible.Contains))
        {
            throw Invalid(field, "The project leader is not in the head of research's group.");
        }
    }

    /// <summary>The follow-up, when the actor coordinates it: the capability allows these actions to any coordinator.</summary>
    private static ApplicationFollowUp Coordinated(ApplicationInternalWorkflow workflow, Guid followUpId, int expectedVersion, int actorId)
    {
        // The version check happens in the workflow lookup before the coordinator check, and a
        // wrong coordinator is forbidden, not invalid.
        var followUp = workflow.FollowUp(followUpId, expectedVersion);
        return followUp.CoordinatorEmployeeId == actorId
            ? followUp
            : throw new Refusal(new ResultFailure.ForbiddenFailure("Only the follow-up's coordinator can do this."));
    }

    /// <summary>
    /// A null id gives the shared empty list.
    /// </summary>
    private static IReadOnlyCollection<int> Notify(int? employeeId) => employeeId is int id ? [id] : NobodyToNotify;

    /// <summary>
    /// Null, empty and whitespace-only values are refused with the message "{field} is required.";
    /// others are returned trimmed.
    /// </summary>
    private static string Required(string? value, string field) =>
        string.IsNullOrWhiteSpace(value) ? throw Invalid(field, $"{field} is required.") : value.Trim();

    /// <summary>
    /// A contact time equal to now passes; only a strictly later one is refused, always on the
    /// field ContactedAt.
    /// </summary>
    private static DateTime RequirePast(DateTime contactedAt, DateTime now) =>
        contactedAt > now ? throw Invalid("ContactedAt", "The contact date must not be in the future.") : contactedAt;

    /// <summary>
    /// Returns the Refusal rather than throwing, so callers can throw it inside expressions; the
    /// error dictionary holds the message under the given field.
    /// </summary>
    private static Refusal Invalid(string field, string message) =>
        new(new ResultFailure.ValidationFailure(message, new Dictionary<string, string[]> { [field] = [message] }));

    /// <summary>A command refused inside the lock, with the failure to answer.</summary>
    private sealed class Refusal(ResultFailure failure) : Exception(failure.Detail)
    {
        /// <summary>
        /// The failure RunAsync answers with once the exception leaves the lock.
        /// </summary>
        public ResultFailure Failure { get; } = failure;
    }
}
