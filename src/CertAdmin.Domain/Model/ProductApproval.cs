using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

public class ProductApproval
{
    public ApprovalTypeId ApprovalTypeId { get; set; }

    public string Number { get; set; } = string.Empty;

    public string? Name { get; set; }

    public int ApprovalStatusId { get; set; }

    public bool UnderRevision { get; set; }

    public DateTime? ValidToDate { get; set; }

    public int? ControlProjectId { get; set; }

    public int? HolderId { get; set; }

    public int? HolderContactId { get; set; }

    public int? ApprovalOfficerId { get; set; }

    public int? HeadOfResearchId { get; set; }

    public int? RevisionOfficerId { get; set; }

    public int? QualityAssurerId { get; set; }

    public DateTime? RenewalSentDate { get; set; }

    public DateTime? RenewalRecvDate { get; set; }

    public RenewalIntent? RenewalIntent { get; set; }

    public string? RevisionPortfolioComment { get; set; }

    public RevisionPortfolioRoutingMode RevisionPortfolioRoutingMode { get; set; }

    public string? RevisionPortfolioRoutingReason { get; set; }

    /// <summary>
    /// What moving the valid-to date to <paramref name="validToDate"/> means for the approval's extension record:
    /// a later date set while the approval is under revision extends it, from the current date to the new one.
    /// Anything else is no extension.
    /// </summary>
    public ProductApprovalValidToExtensionChange CaptureValidToExtension(DateTime? validToDate, bool underRevision)
    {
        return underRevision && ValidToDate is DateTime from && validToDate is DateTime to && to.Date > from.Date
            ? new ProductApprovalValidToExtensionChange(from.Date, to.Date)
            : ProductApprovalValidToExtensionChange.None;
    }
}

/// <summary>
/// An extension of a product approval's valid-to date (from the old date to the new one), or none.
/// </summary>
public sealed record ProductApprovalValidToExtensionChange(DateTime? FromDate, DateTime? ToDate)
{
    public static readonly ProductApprovalValidToExtensionChange None = new(null, null);

    public bool IsExtension => FromDate.HasValue;
}
