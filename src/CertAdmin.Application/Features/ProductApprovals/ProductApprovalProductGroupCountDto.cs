/*
 * Holds one product group's total approval count plus a list of per-approval-type counts.
 */
using System.Collections.Generic;

namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalProductGroupCountDto
{
    public int ProductGroupId { get; set; }
    public int TotalProductApprovals { get; set; }

    public List<ApprovalTypeCountDto> ApprovalTypeCounts { get; set; } = null!;
}
