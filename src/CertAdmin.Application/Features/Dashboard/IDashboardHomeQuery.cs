/*
 * Read contract behind the per-role dashboard home pages: administrator integrity issues, Sic
 * data, project-leader data with a paged revision list, head-of-research data, and a count of
 * active person certifications. Five of the six methods receive the current time as an argument,
 * so the caller chooses the reference moment.
 */
using CertAdmin.Application.Authentication;

namespace CertAdmin.Application.Features.Dashboard;

public interface IDashboardHomeQuery
{
    Task<List<DashboardIntegrityIssueSummary>> GetAdministratorIntegrityIssueSummariesAsync(
        DateTime now,
        CancellationToken cancellationToken);

    Task<SicDashboardHomeData> GetSicDashboardDataAsync(DateTime now, CancellationToken cancellationToken);

    /// <summary>
    /// Project-leader calls take a CurrentEmployeeContext, while the head-of-research call takes
    /// only an employee id.
    /// </summary>
    Task<ProjectLeaderDashboardHomeData> GetProjectLeaderDashboardDataAsync(
        DateTime now,
        CurrentEmployeeContext userContext,
        CancellationToken cancellationToken);

    /// <summary>
    /// Paged counterpart of the call above: the same time and context, plus a parameters object
    /// that selects the page.
    /// </summary>
    Task<ProjectLeaderRevisionListPageData> GetProjectLeaderRevisionPageAsync(
        DateTime now,
        CurrentEmployeeContext userContext,
        ProjectLeaderRevisionListPageParams parameters,
        CancellationToken cancellationToken);

    Task<HeadOfResearchDashboardHomeData> GetHeadOfResearchDashboardDataAsync(
        DateTime now,
        int employeeId,
        CancellationToken cancellationToken);

    /// <summary>
    /// This is the only method here that takes no time argument.
    /// </summary>
    Task<int> CountActivePersonCertificationsAsync(CancellationToken cancellationToken);
}
