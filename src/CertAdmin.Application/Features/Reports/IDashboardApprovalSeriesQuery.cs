/*
 * Contract for two year-based report series that share one parameter list: a mode string, a
 * cancellation token and optional year bounds.
 */
namespace CertAdmin.Application.Features.Reports;

public interface IDashboardApprovalSeriesQuery
{
    Task<ProductDocumentationAnalyticsResponse> GetProductDocumentationAnalyticsAsync(
        string mode,
        CancellationToken cancellationToken,
        int? startYear = null,
        int? endYear = null,
        int? year = null,
        bool includeGroups = true);

    /// <summary>
    /// includeGroups defaults to false here, but to true in the analytics call above.
    /// </summary>
    Task<AllValidApprovalsPerYearResponse> GetAllValidApprovalsCountPerYear(
        string mode,
        CancellationToken cancellationToken,
        int? startYear = null,
        int? endYear = null,
        int? year = null,
        bool includeGroups = false);
}
