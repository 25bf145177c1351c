using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ProductApproval
{
    public ApprovalTypeId ApprovalTypeId { get; set; }

    public string Number { get; set; } = string.Empty;

    public int? ApprovalStatusId { get; set; }

    public bool UnderRevision { get; set; }
}
