/*
 * Holds the expiring-approvals response: two item lists that start empty. Each item carries
 * display strings that default to empty and an optional expiry date.
 */
namespace CertAdmin.Application.Features.Reports;

public class DashboardExpiringApprovalsResponseDto {
  /// <summary>
  /// The service fills OneMonth with a subset of NineMonths.
  /// </summary>
  public List<DashboardExpiringApprovalItemDto> OneMonth { get; set; } = new();
  public List<DashboardExpiringApprovalItemDto> NineMonths { get; set; } = new();
}

public class DashboardExpiringApprovalItemDto {
  public int ApprovalId { get; set; }
  public string Type { get; set; } = string.Empty;
  public string Number { get; set; } = string.Empty;
  public string Name { get; set; } = string.Empty;
  public string ApprovalOfficerName { get; set; } = string.Empty;
  public DateTime? ValidToDate { get; set; }
}
