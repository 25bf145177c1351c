/*
 * One published revision in the latest-published list, with its own Id separate from ApprovalId,
 * plus number, holder, approval type and revision date.
 */
namespace CertAdmin.Application.Features.Reports;

public class LatestPublishedRevisionDto
{
    public int Id { get; set; }
    public string Number { get; set; } = string.Empty;
    public string HolderName { get; set; } = string.Empty;
    public string ApprovalType { get; set; } = string.Empty;
    public DateTime RevisedDate { get; set; }
    public int ApprovalId { get; set; }
}
