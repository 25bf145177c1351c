/*
 * Loads the head-of-research dashboard home data for one employee, measured against a time the
 * caller supplies.
 */
namespace CertAdmin.Application.Features.Dashboard;

public interface IHeadOfResearchDashboardHomeQuery
{
    Task<HeadOfResearchDashboardHomeData> GetHeadOfResearchDashboardDataAsync(
        DateTime now,
        int employeeId,
        CancellationToken cancellationToken);
}
