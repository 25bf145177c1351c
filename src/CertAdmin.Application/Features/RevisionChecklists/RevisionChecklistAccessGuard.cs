/*
 * Decides whether the signed-in employee may create or change revision checklists, and reports the
 * outcome as a Result instead of throwing. Each public method binds one access-query call to an id
 * and a denial message, then hands both to AuthorizeAsync. AuthorizeAsync resolves the employee,
 * builds a RevisionPortfolioAccess from it and runs the query. A missing employee yields
 * Unauthorized before any query runs, and a false answer yields Forbidden.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.RevisionChecklists;

public sealed class RevisionChecklistAccessGuard
{
    /// <summary>
    /// Shared denial message for checklist, task and section writes; creation has its own message.
    /// </summary>
    private const string ChecklistWriteDenied =
        "Du kan bare endre sjekklister for godkjenninger du er tildelt.";

    private readonly ICurrentEmployeeResolver _currentEmployeeResolver;
    private readonly IRevisionChecklistAccessQuery _accessQuery;

    public RevisionChecklistAccessGuard(
        ICurrentEmployeeResolver currentEmployeeResolver,
        IRevisionChecklistAccessQuery accessQuery)
    {
        _currentEmployeeResolver = currentEmployeeResolver;
        _accessQuery = accessQuery;
    }

    /// <summary>
    /// Creation is checked against the approval id, since the checklist does not exist yet.
    /// </summary>
    public Task<Result> ForApprovalCreateAsync(
        int approvalId,
        CancellationToken cancellationToken = default)
        => AuthorizeAsync(
            (access, ct) => _accessQuery.CanCreateForApprovalAsync(approvalId, access, ct),
            "Bare godkjenningens revisjonsansvarlige kan opprette sjekkliste.",
            cancellationToken);

    public Task<Result> ForChecklistAsync(
        int checklistId,
        CancellationToken cancellationToken = default)
        => AuthorizeAsync(
            (access, ct) => _accessQuery.CanWriteChecklistAsync(checklistId, access, ct),
            ChecklistWriteDenied,
            cancellationToken);

    public Task<Result> ForTaskAsync(
        int taskId,
        CancellationToken cancellationToken = default)
        => AuthorizeAsync(
            (access, ct) => _accessQuery.CanWriteTaskAsync(taskId, access, ct),
            ChecklistWriteDenied,
            cancellationToken);

    public Task<Result> ForSectionAsync(
        int sectionId,
        CancellationToken cancellationToken = default)
        => AuthorizeAsync(
            (access, ct) => _accessQuery.CanWriteSectionAsync(sectionId, access, ct),
            ChecklistWriteDenied,
            cancellationToken);

    /// <summary>
    /// The delegate receives the access built here and the caller's token, so each public method
    /// supplies only the query and its id.
    /// </summary>
    private async Task<Result> AuthorizeAsync(
        Func<RevisionPortfolioAccess, CancellationToken, Task<bool>> isAllowed,
        string deniedMessage,
        CancellationToken cancellationToken)
    {
        var employee = await _currentEmployeeResolver.ResolveCurrentEmployeeAsync(cancellationToken);
        // Unauthorized (no active employee) is kept apart from Forbidden (employee known but
        // refused), so callers can tell the two cases apart.
        if (employee is null)
            return Result.Unauthorized("Fant ingen aktiv ansatt for innlogget bruker.");

        var access = RevisionPortfolioAccess.For(employee);
        return await isAllowed(access, cancellationToken)
            ? Result.Success()
            : Result.Forbidden(deniedMessage);
    }
}
