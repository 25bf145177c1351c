/*
 * Supplies the new person-application rows for the person-certification dashboard home.
 */
namespace CertAdmin.Application.Features.Dashboard;

public interface IPersonCertificationDashboardHomeQuery
{
    Task<List<DashboardPriorityApplicationRow>> GetNewPersonApplicationRowsAsync(
        CancellationToken cancellationToken);
}
