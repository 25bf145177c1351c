namespace CertAdmin.Application.Features.Reports;

public interface ILatestPublishedApprovalQuery
{
    Task<List<LatestPublishedRevisionDto>> GetLatestPublishedRevisions(int limit = 100);
    Task<List<LatestPublishedRevisionDto>> GetLatestPublishedRevisions(int limit, int? projectLeaderEmployeeId, CancellationToken cancellationToken = default);
    Task<List<LatestPublishedNewIssueDto>> GetLatestPublishedNewIssues(int limit = 100);
    Task<List<LatestPublishedNewIssueDto>> GetLatestPublishedNewIssues(int limit, int? projectLeaderEmployeeId, CancellationToken cancellationToken = default);
}
