/*
 * Builds the SIC dashboard home data as of a time the caller supplies.
 */
namespace CertAdmin.Application.Features.Dashboard;

public interface ISicDashboardHomeQuery
{
    Task<SicDashboardHomeData> GetSicDashboardDataAsync(
        DateTime now,
        CancellationToken cancellationToken);
}
