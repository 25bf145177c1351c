/*
 * One row of the pending-renewal report; every field except Id is nullable, so product, holder,
 * dates, comment, revision project leader and status may each be missing.
 */
namespace CertAdmin.Application.Features.Reports;

public class RenewalPendingReportDto
{
    public int Id { get; set; }
    public string? ProductNumber { get; set; }
    public string? ProductName { get; set; }
    public string? HolderName { get; set; }
    public DateTime? ValidToDate { get; set; }
    public DateTime? RenewalSentDate { get; set; }
    public string? Comment { get; set; }
    public string? ProjectLeaderForRevision { get; set; }
    public string? ProductStatus { get; set; }
}
