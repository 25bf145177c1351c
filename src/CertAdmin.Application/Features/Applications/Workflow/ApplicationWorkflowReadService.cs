/*
 * Serves the internal workflow views for the calling employee: application detail, the work queue,
 * and two lists of leaders. Each method first resolves the caller through the employee resolver
 * and turns a failure or missing role into a failed result before any list query runs. Detail and
 * queue pass the resolved employee and the EnableNewWorkflow flag on to the query, and the flag is
 * read from options on each call. Decorate then rebuilds the detail's capability list from the
 * actionability decision, so the dto shows what the caller may do and, if not, why.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Applications.Processing;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed class ApplicationWorkflowReadService(
    IApplicationWorkflowQuery query,
    IApplicationWorkflowReferenceQuery references,
    IApplicationReviewWorkflowRepository eligibility,
    ICurrentEmployeeResolver employeeResolver,
    IOptions<ApplicationInternalWorkflowOptions> options)
{
    public async Task<Result<ApplicationWorkflowDetailDto>> GetAsync(
        Guid id, CancellationToken cancellationToken)
    {
        var actor = await employeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        // The resolver's failure is wrapped again in this method's result type, so the same
        // failure reaches the caller.
        if (actor is Result<CurrentEmployeeResolution>.Failed resolutionFailure)
        {
            return new Result<ApplicationWorkflowDetailDto>.Failed(resolutionFailure.Failure);
        }

        // The employee may be null here, unlike in QueueAsync; the scope is still built from it,
        // and Decorate then marks every capability as not allowed. A null detail from the query is
        // reported as not found.
        var detail = await query.GetDetailAsync(id,
            ApplicationReadAccessScope.For(actor.Value.Employee), cancellationToken);
        return detail is null
            ? Result.NotFound<ApplicationWorkflowDetailDto>(
                "The requested resource was not found.")
            : Result.Success(Decorate(detail, actor.Value.Employee, options.Value.EnableNewWorkflow));
    }

    public async Task<Result<ApplicationWorkflowQueueResult>> QueueAsync(
        ApplicationWorkflowQueueQuery request, CancellationToken cancellationToken)
    {
        var actor = await employeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (actor is Result<CurrentEmployeeResolution>.Failed resolutionFailure)
        {
            return new Result<ApplicationWorkflowQueueResult>.Failed(
                resolutionFailure.Failure);
        }
        // The queue actor needs an employee, so a resolved caller without one is forbidden rather
        // than passed on.
        if (actor.Value.Employee is null)
        {
            return Result.Forbidden<ApplicationWorkflowQueueResult>(
                "Employee access is required.");
        }
        var queueActor = ApplicationWorkflowQueueActor.For(actor.Value.Employee,
            options.Value.EnableNewWorkflow);

        return Result.Success(await query.GetQueueAsync(request, queueActor, cancellationToken));
    }

    public async Task<Result<System.Collections.Generic.IReadOnlyList<EligibleApplicationResearchLeader>>> ResearchLeadersAsync(
        CancellationToken cancellationToken)
    {
        var actor = await employeeResolver.ResolveCurrentEmployeeAsync(cancellationToken);
        // Uses the resolver that returns a plain value, so a null actor is treated the same as a
        // caller without the role name.
        if (actor is null || !actor.Roles.Contains("SIC-medarbeider"))
        {
            return Result.Forbidden<System.Collections.Generic.IReadOnlyList<EligibleApplicationResearchLeader>>(
                "SIC access is required.");
        }
        return Result.Success(await references.ResearchLeadersAsync(cancellationToken));
    }

    public async Task<Result<System.Collections.Generic.IReadOnlyList<EligibleApplicationProjectLeader>>> ProjectLeadersAsync(
        Guid id, CancellationToken cancellationToken)
    {
        var actor = await employeeResolver.ResolveCurrentEmployeeAsync(cancellationToken);
        // The state is loaded before the check because the check compares its assigned head of
        // research with the caller. With no state the left side is null, so the request is
        // forbidden unless the caller's id is also null.
        var eligibilityState = await eligibility.GetStateAsync(id, cancellationToken);
        if (actor is null || !actor.Roles.Contains("Forskningsleder")
            || eligibilityState?.AssignedHeadOfResearchId != actor.EmployeeId)
        {
            return Result.Forbidden<System.Collections.Generic.IReadOnlyList<EligibleApplicationProjectLeader>>(
                "Assigned research-leader access is required.");
        }
        // The list is looked up by the caller's employee id, not by the application id.
        return Result.Success(await eligibility.GetEligibleProjectLeadersAsync(
            actor.EmployeeId, cancellationToken));
    }

    /// <summary>
    /// With no employee there is no queue actor and no decision, so every capability comes back not
    /// allowed.
    /// </summary>
    public static ApplicationWorkflowDetailDto Decorate(
        ApplicationWorkflowDetailDto detail, CurrentEmployeeContext? employee, bool enabled)
    {
        var queueActor = employee is null
            ? null
            : ApplicationWorkflowQueueActor.For(employee, enabled);
        var decision = queueActor is null
            ? null
            : ApplicationWorkflowActionabilityDecision.Evaluate(queueActor,
                CreateActionabilityState(detail));
        // The reason text depends on the flag and the detail. For example, enabled false with
        // IsInitialized true gives the task, role or evidence message. Only enabled false with
        // IsInitialized false gives the message that writes are disabled.
        var writesArchived = enabled || detail.IsInitialized;
        var unavailableReason = writesArchived
            ? "This action is unavailable for the current task, role, or evidence."
            : "Internal workflow writes are disabled.";
        return detail with
        {
            Capabilities = [.. Enum.GetValues<ApplicationWorkflowCapability>().Select(capability =>
            {
                // A null decision makes the comparison with true fail, so that capability is not
                // allowed.
                var allowed = decision?.AllowedCapabilities.Contains(capability) == true;
                return new ApplicationWorkflowCapabilityDto(capability, allowed,
                    allowed ? null : unavailableReason);
            })]
        };
    }

    private static ApplicationWorkflowActionabilityState CreateActionabilityState(
        ApplicationWorkflowDetailDto detail)
    {
        return new ApplicationWorkflowActionabilityState(
            detail.Stage,
            detail.Status,
            detail.ArchivedAt,
            detail.AssignedHeadOfResearchId,
            detail.IsInitialized,
            detail.CurrentRecommendation is
            {
                IsValid: true,
                Outcome:
                    ApplicationResearchRecommendationOutcome.ApproveOpinion
                    or ApplicationResearchRecommendationOutcome.RequestCorrection
            },
            detail.Assessments.Select(assessment => new ApplicationWorkflowAssessmentActionState(
                assessment.Id,
                assessment.ProjectLeaderId,
                assessment.State,
                detail.Tasks.Any(task => task.AssessmentId == assessment.Id
                    && task.State == ApplicationWorkflowTaskState.Done))).ToArray(),
            detail.FollowUps.Select(followUp => new ApplicationWorkflowFollowUpActionState(
                followUp.Id,
                followUp.CoordinatorEmployeeId,
                followUp.TargetReviewerEmployeeId,
                followUp.State)).ToArray());
    }
}
