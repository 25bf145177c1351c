/*
 * Two report lists, revisions and new issues, each come as a pair of overloads: a short one with a
 * default limit and a full one that adds an optional employee id and cancellation.
 */
namespace CertAdmin.Application.Features.Reports;

public interface ILatestPublishedApprovalQuery
{
    /// <summary>
    /// The default comes from LatestPublishedApprovalParams.DefaultLimit, so changing that constant
    /// affects every call that omits the limit.
    /// </summary>
    Task<List<LatestPublishedRevisionDto>> GetLatestPublishedRevisions(int limit = LatestPublishedApprovalParams.DefaultLimit);
    Task<List<LatestPublishedRevisionDto>> GetLatestPublishedRevisions(int limit, int? projectLeaderEmployeeId, CancellationToken cancellationToken = default);
    Task<List<LatestPublishedNewIssueDto>> GetLatestPublishedNewIssues(int limit = LatestPublishedApprovalParams.DefaultLimit);
    Task<List<LatestPublishedNewIssueDto>> GetLatestPublishedNewIssues(int limit, int? projectLeaderEmployeeId, CancellationToken cancellationToken = default);
}
