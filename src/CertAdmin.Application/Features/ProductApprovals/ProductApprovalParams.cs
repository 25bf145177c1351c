/*
 * Carries filter values for product approval list queries, set through setters; Search,
 * HeadOfResearchId and ExpireDate are nullable, while Status is a plain int.
 */
using System;

namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalParams
{
    public string? Search { get; set; }

    public CertAdmin.Domain.Utility.ApprovalTypeId Type { get; set; }

    public int Status { get; set; }

    public string Accredited { get; set; }

    public int? HeadOfResearchId { get; set; }

    public DateTime? ExpireDate { get; set; }
}
