/*
 * Returns the priority application rows assigned to one employee for the project leader dashboard
 * home.
 */
namespace CertAdmin.Application.Features.Dashboard;

public interface IProjectLeaderDashboardHomeQuery
{
    Task<List<DashboardPriorityApplicationRow>> GetAssignedApplicationRowsAsync(
        int employeeId,
        CancellationToken cancellationToken);
}
