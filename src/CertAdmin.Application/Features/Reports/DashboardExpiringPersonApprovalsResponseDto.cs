/*
 * Response shape for a dashboard list of expiring person approvals: a soon-cutoff date plus one
 * item per approval.
 */
namespace CertAdmin.Application.Features.Reports;

public class DashboardExpiringPersonApprovalsResponseDto
{
    public DateTime SoonCutoffDate { get; set; }

    /// <summary>
    /// Starts as an empty list, so a default-built response never has null Items.
    /// </summary>
    public List<DashboardExpiringPersonApprovalItemDto> Items { get; set; } = [];
}

public class DashboardExpiringPersonApprovalItemDto
{
    public int ApprovalId { get; set; }
    public string Number { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Discipline { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, so an item can carry no end date.
    /// </summary>
    public DateTime? ValidToDate { get; set; }
}
