/*
 * Links one product approval to one GTIN by both ids and optional nested DTOs, plus IsNew and
 * Existing flags.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalGtinDto
{
    public ProductApprovalDto? ProductApproval { get; set; }
    public int ProductApprovalId { get; set; }

    public GtinDto? Gtin { get; set; }
    public int GtinId { get; set; }
    public bool IsNew { get; set; }
    public bool Existing { get; set; }
}
