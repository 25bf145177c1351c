/*
 * Mutable DTOs pairing a registration number with its linked product approval entries; the lists
 * stay null unless a caller assigns them.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public class NobbDto
{
    public int? Id { get; set; }
    public string? Number { get; set; }
    public List<ProductApprovalNobbDto>? ProductApprovalNobbs { get; set; }
}

public class NrfDto
{
    public int Id { get; set; }
    public string? Number { get; set; }
    public List<ProductApprovalNrfDto>? ProductApprovalNrfs { get; set; }
}
