namespace CertAdmin.Application.Features.Reports;

/// <summary>
/// Reads expiring person approvals within the configured renewal window. <paramref name="today"/> and <paramref name="cutoff"/> are the consuming
/// handler's own business-day dates.
/// </summary>
public interface IDashboardExpiringPersonApprovalQuery
{
    /// <summary>
    /// Both dates come from the caller, so the window matches the handler's own business day.
    /// </summary>
    Task<List<DashboardExpiringPersonApprovalItemDto>> GetExpiringPersonApprovalsAsync(
        DateTime today,
        DateTime cutoff,
        CancellationToken cancellationToken = default);
}
