/*
 * Links one product approval to one NRF by both ids and optional nested DTOs, plus IsNew and
 * Existing flags.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalNrfDto
{
    public ProductApprovalDto? ProductApproval { get; set; }
    public int ProductApprovalId { get; set; }

    public NrfDto? Nrf { get; set; }
    public int NrfId { get; set; }
    public bool IsNew { get; set; }
    public bool Existing { get; set; }
}
