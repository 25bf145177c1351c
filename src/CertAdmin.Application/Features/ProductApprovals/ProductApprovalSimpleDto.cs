/*
 * Minimal product approval reference: id, name and status text.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalSimpleDto
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public string Status { get; set; } = null!;
}
