/*
 * One newly issued approval in the latest-published list: number, holder name, approval id and
 * issue date, with strings defaulting to empty.
 */
namespace CertAdmin.Application.Features.Reports;

public class LatestPublishedNewIssueDto
{
    public string Number { get; set; } = string.Empty;
    public string HolderName { get; set; } = string.Empty;
    public int ApprovalId { get; set; }
    public DateTime IssuedDate { get; set; }
}
