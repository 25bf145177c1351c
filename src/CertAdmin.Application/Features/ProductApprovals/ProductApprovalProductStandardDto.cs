/*
 * Pairs a product approval id with a required product standard id.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalProductStandardDto
{
    public int ProductApprovalId { get; set; }
    [Required]
    public int ProductStandardId { get; set; }
}
