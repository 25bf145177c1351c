/*
 * Flat row for a product approval list. Officers, manager, holder and status are display strings,
 * and CPR groups is a single string rather than a collection.
 */
namespace CertAdmin.Application.Features.ProductApprovals;
public class ProductApprovalListDto
{
    public int Id { get; set; }
    public int ApprovalStatusId { get; set; }
    /// <summary>
    /// Non-nullable but initialised with null!, so whoever fills the row must set it.
    /// </summary>
    public string ApprovalStatusName { get; set; } = null!;
    public bool UnderRevision { get; set; }
    public string? ApprovalOfficerName { get; set; }
    public string? RevisionOfficerName { get; set; }
    public int? ControlProjectManagerId { get; set; }
    public string? ControlProjectManagerName { get; set; }
    public bool? ControlProjectManagerFormerEmployee { get; set; }
    public string? HeadOfResearchName { get; set; }
    public string? Code { get; set; }
    public string? Name { get; set; }
    public string? HolderName { get; set; } = null!;
    public string? CprGroups { get; set; }
    public DateTime? ApplicationDate { get; set; }
    public DateTime? IssuedDate { get; set; }
    public DateTime? RevisedDate { get; set; }
    public DateTime? RevokedDate { get; set; }
    public DateTime? RevocedDate { get; set; }
    public DateTime? ValidToDate { get; set; }
}
