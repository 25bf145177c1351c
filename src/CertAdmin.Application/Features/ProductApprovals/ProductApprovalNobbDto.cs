/*
 * Links one product approval to one NOBB by both ids and optional nested DTOs, plus IsNew and
 * Existing flags.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalNobbDto
{
    public ProductApprovalDto? ProductApproval { get; set; }
    public int ProductApprovalId { get; set; }

    public NobbDto? Nobb { get; set; }
    public int NobbId { get; set; }
    public bool IsNew { get; set; }
    public bool Existing { get; set; }
}
