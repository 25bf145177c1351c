/*
 * Carries revision portfolio data as one flat row per product approval. Each row holds the
 * approval's type, number, holder, status, duplicate links, validity and renewal dates and routing
 * mode, plus assigned staff as id and name pairs and revision checklist task counts. Two helper
 * types describe a related approval by id, code and name, and an authored text message tied to an
 * approval through ProductApprovalId.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalRevisionPortfolioListDto
{
    public int Id { get; set; }
    public string ApprovalTypeCode { get; set; } = string.Empty;
    public ApprovalTypeId ApprovalTypeId { get; set; }
    public string ApprovalNumber { get; set; } = string.Empty;
    public string? Code { get; set; }
    public string? Name { get; set; }
    public string HolderName { get; set; } = string.Empty;
    public int? HolderId { get; set; }
    public int? HolderContactId { get; set; }
    public string? HolderContactName { get; set; }
    public string ApprovalStatusName { get; set; } = string.Empty;
    public int ApprovalStatusId { get; set; }
    public bool UnderRevision { get; set; }
    public ProductApprovalRevisionPortfolioRelatedApprovalDto?
        DuplicateOfApproval { get; set; }
    /// <summary>
    /// The duplicate count is a separate field, and nothing in this type keeps it equal to the
    /// length of DuplicateApprovalsPreview, which starts as an empty list.
    /// </summary>
    public int DuplicateApprovalCount { get; set; }
    public List<ProductApprovalRevisionPortfolioRelatedApprovalDto>
        DuplicateApprovalsPreview { get; set; } = [];
    public DateTime? ValidToDate { get; set; }
    /// <summary>
    /// OriginalValidToDate, an extension counter and the last extension's from, to and timestamp
    /// values sit next to ValidToDate; all of them are nullable except the count.
    /// </summary>
    public DateTime? OriginalValidToDate { get; set; }
    public int ValidToExtensionCount { get; set; }
    public DateTime? LastValidToExtensionFromDate { get; set; }
    public DateTime? LastValidToExtensionToDate { get; set; }
    public DateTime? LastValidToExtensionAt { get; set; }
    public DateTime? RenewalSentDate { get; set; }
    public DateTime? RenewalRecvDate { get; set; }
    public RenewalIntent? RenewalIntent { get; set; }
    public string? RevisionPortfolioComment { get; set; }
    public RevisionPortfolioRoutingMode RevisionPortfolioRoutingMode { get; set; }
    public int? ApprovalOfficerId { get; set; }
    public string? ApprovalOfficerName { get; set; }
    public int? HeadOfResearchId { get; set; }
    public string? HeadOfResearchName { get; set; }
    public int? RevisionOfficerId { get; set; }
    public string? RevisionOfficerName { get; set; }
    public int? QualityAssurerId { get; set; }
    public string? QualityAssurerName { get; set; }
    public int? ControlProjectManagerId { get; set; }
    public string? ControlProjectManagerName { get; set; }
    public int? RevisionChecklistId { get; set; }
    public string? RevisionChecklistTitle { get; set; }
    /// <summary>
    /// Task counts are plain ints, so a row with a null RevisionChecklistId still carries counts,
    /// which default to 0 unless set.
    /// </summary>
    public int RevisionChecklistTotalTasks { get; set; }
    public int RevisionChecklistCompletedTasks { get; set; }
    public int RevisionChecklistOverdueTasks { get; set; }
}

public class ProductApprovalRevisionPortfolioRelatedApprovalDto
{
    public int Id { get; set; }
    /// <summary>
    /// Code and Name default to empty strings here, whereas the list row's own Code and Name are
    /// nullable.
    /// </summary>
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}

public class ProductApprovalRevisionPortfolioMessageDto
{
    public int Id { get; set; }
    public int ProductApprovalId { get; set; }
    public int? AuthorEmployeeId { get; set; }
    public string AuthorName { get; set; } = "";
    public string? AuthorEmail { get; set; }
    public string Text { get; set; } = "";
    public DateTime CreatedAt { get; set; }
}
