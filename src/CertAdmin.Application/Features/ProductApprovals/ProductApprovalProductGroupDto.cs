/*
 * Links a product approval to a product group by ids and optional nested DTOs; validation requires
 * only ProductGroupId.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalProductGroupDto
{
    public int ProductApprovalId { get; set; }
    public ProductApprovalDto? ProductApproval { get; set; }
    [Required]
    public int ProductGroupId { get; set; }
    public ProductGroupDto? ProductGroup { get; set; } = null!;
}
