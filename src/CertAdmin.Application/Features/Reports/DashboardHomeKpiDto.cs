namespace CertAdmin.Application.Features.Reports;

/// <summary>A number on the dashboard home, with where it leads.</summary>
public class DashboardHomeKpiDto
{
    public string Id { get; set; } = string.Empty;
    public string Label { get; set; } = string.Empty;
    public int Value { get; set; }
    public DashboardDestinationDto? Destination { get; set; }
}

/// <summary>An approval whose contract has been sent and not yet returned.</summary>
public class ContractPendingReportDto
{
    public int Id { get; set; }
    public string? ProductNumber { get; set; }
    public string? ProductName { get; set; }
    public string? HolderName { get; set; }
    public DateTime? ValidToDate { get; set; }
    public DateTime? ContractSentDate { get; set; }
    public string? Comment { get; set; }
    public string? ProjectLeaderForRevision { get; set; }
    public string? ProductStatus { get; set; }
}
