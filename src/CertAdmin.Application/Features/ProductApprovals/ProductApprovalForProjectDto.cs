/*
 * Minimal product approval row with id, name, status text and optional issued and valid-to dates.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalForProjectDto
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public string Status { get; set; } = null!;
    public DateTime? IssuedDate { get; set; }
    public DateTime? ValidToDate { get; set; }
}
