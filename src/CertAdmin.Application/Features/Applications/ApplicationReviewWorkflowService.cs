/*
 * Guards each review step of an application by role, then lets the repository perform the write
 * and maps its status to a Result. SIC steps go through ResolveSicAsync, directly or via
 * AsSicAsync. Head-of-research steps go through ResolveAssignedHeadOfResearchAsync, which also
 * needs the application to exist. Every write receives the acting employee's id and a UTC
 * timestamp from the TimeProvider, and ToResult turns the write status into success, not found or
 * conflict. Forwarding to a head of research can also mail the summary PDF and record that it was
 * sent.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Applications;

/// <summary>
/// Routes a product application through review: SIC edits its metadata, forwards it to a head of research,
/// returns it to the head of research, rejects, archives and restores it; the assigned head of research
/// forwards it to project leaders or returns it to SIC.
/// </summary>
public sealed class ApplicationReviewWorkflowService(
    IApplicationReviewWorkflowRepository repository,
    ICurrentEmployeeResolver currentEmployeeResolver,
    IApplicationSummaryPdfGenerator pdfGenerator,
    IApplicationForwardingEmailSender forwardingEmailSender,
    IOptions<ApplicationForwardingOptions> forwardingOptions,
    TimeProvider timeProvider)
{
    /// <summary>
    /// The role name is matched case-insensitively against the employee's roles.
    /// </summary>
    private const string Sic = "SIC-medarbeider";

    public async Task<Result<ApplicationSubmissionDetailDto>> UpdateReviewMetadataAsync(
        Guid id, ApplicationReviewMetadataPatchDto patch, CancellationToken cancellationToken)
    {
        // Only the failure matters here; the actor's id is not passed to this write.
        if (await ResolveSicAsync(cancellationToken) is Result<CurrentEmployeeContext>.Failed failed)
        {
            return new Result<ApplicationSubmissionDetailDto>.Failed(failed.Failure);
        }

        // Duplicates are dropped before the existence check, so [3, 3, 7] with 7 missing becomes
        // [3, 7] and fails naming only 7.
        var requested = patch.ProductGroupIds.Distinct().ToList();
        var existing = await repository.FindExistingProductGroupIdsAsync(requested, cancellationToken);
        var unknown = requested.Except(existing).ToList();
        if (unknown.Count > 0)
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>($"Fant ikke produktgrupper med ID: {string.Join(", ", unknown)}.");
        }

        // The repository receives the patch rebuilt from the expected workflow version and the
        // de-duplicated ids.
        var distinctPatch = new ApplicationReviewMetadataPatchDto
        {
            ExpectedWorkflowVersion = patch.ExpectedWorkflowVersion,
            ProductGroupIds = requested,
        };
        return ToResult(await repository.ExecuteUpdateReviewMetadataAsync(id, distinctPatch, cancellationToken));
    }

    public async Task<Result<ApplicationSubmissionDetailDto>> ForwardToHeadOfResearchAsync(
        Guid id, ApplicationForwardRequestDto request, CancellationToken cancellationToken)
    {
        var actor = await ResolveSicAsync(cancellationToken);
        if (actor is Result<CurrentEmployeeContext>.Failed failed)
        {
            return new Result<ApplicationSubmissionDetailDto>.Failed(failed.Failure);
        }

        // The leader is checked before any write, so an ineligible id leaves the application
        // unchanged.
        var leader = await repository.GetEligibleResearchLeaderAsync(request.HeadOfResearchId, cancellationToken);
        if (leader is null)
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>($"Ansatt {request.HeadOfResearchId} er ikke en aktiv forskningsleder.");
        }

        // The same timestamp goes to the write and to the forwarding mark.
        var now = timeProvider.GetUtcNow().UtcDateTime;
        var write = await repository.ExecuteForwardToHeadOfResearchAsync(id, actor.Value.EmployeeId, request, now, cancellationToken);
        var options = forwardingOptions.Value;
        // The e-mail goes out only when the write succeeded with a detail, forwarding is enabled
        // and the leader has an e-mail address; otherwise the write's result is returned with no
        // mail.
        if (write is { Status: ApplicationWorkflowWriteStatus.Succeeded, Detail: { } detail }
            && options.Enable
            && !string.IsNullOrWhiteSpace(leader.Email))
        {
            // The link trims trailing slashes from the base URL, so a base ending in "/" still
            // yields a single slash before "applications". A null base yields a link starting with
            // "/applications/".
            await forwardingEmailSender.SendAsync(new ApplicationForwardingMessage(
                id,
                detail.SubmissionNumber,
                leader.Name,
                leader.Email,
                $"{options.FrontendBaseUrl?.TrimEnd('/')}/applications/{id}",
                pdfGenerator.Generate(detail).Content), cancellationToken);
            // The mark follows the send. If SendAsync throws, the write stays done, the mark is
            // not recorded and the exception reaches the caller.
            await repository.MarkForwardingSucceededAsync(id, now, cancellationToken);
        }

        return ToResult(write);
    }

    public async Task<Result<ApplicationSubmissionDetailDto>> ForwardToProjectLeadersAsync(
        Guid id, ApplicationForwardToProjectLeadersRequestDto request, CancellationToken cancellationToken)
    {
        var actor = await ResolveAssignedHeadOfResearchAsync(id, cancellationToken);
        if (actor is Result<CurrentEmployeeContext>.Failed failed)
        {
            return new Result<ApplicationSubmissionDetailDto>.Failed(failed.Failure);
        }

        // Eligibility is the set of project leaders the repository returns for the acting head of
        // research.
        var eligible = (await repository.GetEligibleProjectLeadersAsync(actor.Value.EmployeeId, cancellationToken))
            .Select(leader => leader.EmployeeId)
            .ToHashSet();
        // An empty list, or any id outside that set, is refused. With eligible {4, 5}, a request
        // of [4, 9] fails while [5, 5] passes.
        if (request.ProjectLeaderIds.Count == 0 || request.ProjectLeaderIds.Any(leaderId => !eligible.Contains(leaderId)))
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>("Velg prosjektledere i din forskningsgruppe.");
        }

        return ToResult(await repository.ExecuteForwardToProjectLeadersAsync(
            id, actor.Value.EmployeeId, request, timeProvider.GetUtcNow().UtcDateTime, cancellationToken));
    }

    public async Task<Result<ApplicationSubmissionDetailDto>> ReturnToSicAsync(
        Guid id, ApplicationReturnRequestDto request, CancellationToken cancellationToken)
    {
        var actor = await ResolveAssignedHeadOfResearchAsync(id, cancellationToken);
        return actor is Result<CurrentEmployeeContext>.Failed failed
            ? new Result<ApplicationSubmissionDetailDto>.Failed(failed.Failure)
            : ToResult(await repository.ExecuteReturnToSicAsync(id, actor.Value.EmployeeId, request, timeProvider.GetUtcNow().UtcDateTime, cancellationToken));
    }

    /// <summary>
    /// ReturnToHeadOfResearch, Archive and Restore differ only in the repository write handed to
    /// AsSicAsync.
    /// </summary>
    public Task<Result<ApplicationSubmissionDetailDto>> ReturnToHeadOfResearchAsync(
        Guid id, ApplicationReturnRequestDto request, CancellationToken cancellationToken) =>
        AsSicAsync((actorId, now) => repository.ExecuteReturnToHeadOfResearchAsync(id, actorId, request, now, cancellationToken), cancellationToken);

    /// <summary>
    /// The reason is checked before the actor, so a blank reason gives a validation failure even to
    /// a caller without the SIC role.
    /// </summary>
    public Task<Result<ApplicationSubmissionDetailDto>> RejectAsync(
        Guid id, ApplicationRejectRequestDto request, CancellationToken cancellationToken) =>
        string.IsNullOrWhiteSpace(request.Reason)
            ? Task.FromResult(Result.ValidationFailed<ApplicationSubmissionDetailDto>("Begrunnelse må fylles ut."))
            : AsSicAsync((actorId, now) => repository.ExecuteRejectAsync(id, actorId, request, now, cancellationToken), cancellationToken);

    public Task<Result<ApplicationSubmissionDetailDto>> ArchiveAsync(
        Guid id, ApplicationWorkflowVersionRequestDto request, CancellationToken cancellationToken) =>
        AsSicAsync((actorId, now) => repository.ExecuteArchiveAsync(id, actorId, request, now, cancellationToken), cancellationToken);

    public Task<Result<ApplicationSubmissionDetailDto>> RestoreAsync(
        Guid id, ApplicationWorkflowVersionRequestDto request, CancellationToken cancellationToken) =>
        AsSicAsync((actorId, now) => repository.ExecuteRestoreAsync(id, actorId, request, now, cancellationToken), cancellationToken);

    /// <summary>
    /// The write delegate runs only after the SIC check passes, with the actor's id and the current
    /// UTC time.
    /// </summary>
    private async Task<Result<ApplicationSubmissionDetailDto>> AsSicAsync(
        Func<int, DateTime, Task<ApplicationWorkflowWriteResult>> write, CancellationToken cancellationToken)
    {
        var actor = await ResolveSicAsync(cancellationToken);
        return actor is Result<CurrentEmployeeContext>.Failed failed
            ? new Result<ApplicationSubmissionDetailDto>.Failed(failed.Failure)
            : ToResult(await write(actor.Value.EmployeeId, timeProvider.GetUtcNow().UtcDateTime));
    }

    private async Task<Result<CurrentEmployeeContext>> ResolveSicAsync(CancellationToken cancellationToken)
    {
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<CurrentEmployeeContext>.Failed(failed.Failure);
        }

        // A missing employee, or one without the SIC role, is forbidden.
        return resolution.Value.Employee is { } employee && employee.Roles.Contains(Sic, StringComparer.OrdinalIgnoreCase)
            ? Result.Success(employee)
            : Result.Forbidden<CurrentEmployeeContext>("Bare SIC-medarbeidere kan gjøre dette.");
    }

    private async Task<Result<CurrentEmployeeContext>> ResolveAssignedHeadOfResearchAsync(Guid id, CancellationToken cancellationToken)
    {
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<CurrentEmployeeContext>.Failed(failed.Failure);
        }

        // The state is loaded after the employee is resolved, so a missing application gives
        // NotFound before the assignment check.
        var state = await repository.GetStateAsync(id, cancellationToken);
        if (state is null)
        {
            return Result.NotFound<CurrentEmployeeContext>("The requested resource was not found.");
        }

        var employee = resolution.Value.Employee;
        return employee is not null
               && ApplicationReadAccessScope.For(employee).IsAssignedHeadOfResearch(state.AssignedHeadOfResearchId)
            ? Result.Success(employee)
            : Result.Forbidden<CurrentEmployeeContext>("Bare søknadens forskningsleder kan gjøre dette.");
    }

    /// <summary>
    /// Detail is taken as present on success. Every status other than Succeeded and NotFound
    /// becomes a conflict asking the user to refresh.
    /// </summary>
    private static Result<ApplicationSubmissionDetailDto> ToResult(ApplicationWorkflowWriteResult write) =>
        write.Status switch
        {
            ApplicationWorkflowWriteStatus.Succeeded => Result.Success(write.Detail!),
            ApplicationWorkflowWriteStatus.NotFound =>
                Result.NotFound<ApplicationSubmissionDetailDto>("The requested resource was not found."),
            _ => Result.Conflict<ApplicationSubmissionDetailDto>(
                "The application workflow changed before this action was completed. Refresh and try again."),
        };
}
