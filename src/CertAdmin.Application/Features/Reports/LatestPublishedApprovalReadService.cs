/*
 * Reads the latest published revisions and new issues for the dashboard, limited to what the
 * current employee's dashboard scope allows. Each list has a Result method, which resolves the
 * scope and then queries, and a plain method that wraps it and turns any failure into an empty
 * list. The scope is resolved again on every call; nothing is cached.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Reports;

public sealed class LatestPublishedApprovalReadService
{
    private readonly ILatestPublishedApprovalQuery _dataAccess;
    private readonly ICurrentEmployeeResolver _currentEmployeeResolver;

    public LatestPublishedApprovalReadService(
        ILatestPublishedApprovalQuery dataAccess,
        ICurrentEmployeeResolver currentEmployeeResolver)
    {
        _dataAccess = dataAccess;
        _currentEmployeeResolver = currentEmployeeResolver;
    }

    /// <summary>
    /// Scope failures and denied access both come back as an empty list here, so callers that must
    /// tell them apart use the Result variant.
    /// </summary>
    public async Task<List<LatestPublishedRevisionDto>> GetLatestPublishedRevisionsAsync(
        int limit = LatestPublishedApprovalParams.DefaultLimit,
        CancellationToken cancellationToken = default)
    {
        var result = await GetLatestPublishedRevisionsResultAsync(limit, cancellationToken);
        return result is Result<List<LatestPublishedRevisionDto>>.Succeeded success ? success.Value : [];
    }

    public async Task<Result<List<LatestPublishedRevisionDto>>> GetLatestPublishedRevisionsResultAsync(
        int limit = LatestPublishedApprovalParams.DefaultLimit,
        CancellationToken cancellationToken = default)
    {
        // A failure from resolving the scope is returned with its original Failure.
        var scope = await DashboardReportScopeResolver.ResolveAsync(_currentEmployeeResolver, cancellationToken);
        if (scope is Result<DashboardReportScope>.Failed failedScope)
        {
            return new Result<List<LatestPublishedRevisionDto>>.Failed(failedScope.Failure);
        }

        var reportScope = scope.Value;
        // Denied access is a success with an empty list, not a failure, and the query is not run.
        if (!reportScope.CanRead)
        {
            return Result.Success(new List<LatestPublishedRevisionDto>());
        }

        // ProjectLeaderEmployeeId is null for unrestricted scope and the employee's id for a
        // project leader; the limit is not checked here.
        return Result.Success(await _dataAccess.GetLatestPublishedRevisions(limit, reportScope.ProjectLeaderEmployeeId, cancellationToken));
    }

    /// <summary>
    /// Follows the same pattern as the revisions pair: failure becomes an empty list.
    /// </summary>
    public async Task<List<LatestPublishedNewIssueDto>> GetLatestPublishedNewIssuesAsync(
        int limit = LatestPublishedApprovalParams.DefaultLimit,
        CancellationToken cancellationToken = default)
    {
        var result = await GetLatestPublishedNewIssuesResultAsync(limit, cancellationToken);
        return result is Result<List<LatestPublishedNewIssueDto>>.Succeeded success ? success.Value : [];
    }

    public async Task<Result<List<LatestPublishedNewIssueDto>>> GetLatestPublishedNewIssuesResultAsync(
        int limit = LatestPublishedApprovalParams.DefaultLimit,
        CancellationToken cancellationToken = default)
    {
        var scope = await DashboardReportScopeResolver.ResolveAsync(_currentEmployeeResolver, cancellationToken);
        if (scope is Result<DashboardReportScope>.Failed failedScope)
        {
            return new Result<List<LatestPublishedNewIssueDto>>.Failed(failedScope.Failure);
        }

        var reportScope = scope.Value;
        if (!reportScope.CanRead)
        {
            return Result.Success(new List<LatestPublishedNewIssueDto>());
        }

        return Result.Success(await _dataAccess.GetLatestPublishedNewIssues(limit, reportScope.ProjectLeaderEmployeeId, cancellationToken));
    }
}
