/*
 * Contract for dashboard expiring-approval rows; the caller passes the reference time and may
 * leave the employee id null.
 */
namespace CertAdmin.Application.Features.Reports;

public interface IDashboardExpiringApprovalQuery
{
    Task<List<DashboardExpiringApprovalRow>> GetDashboardExpiringApprovalRowsAsync(
        int? projectLeaderEmployeeId,
        DateTime now,
        CancellationToken cancellationToken = default);
}
