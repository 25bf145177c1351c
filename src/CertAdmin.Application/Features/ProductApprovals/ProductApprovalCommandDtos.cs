using System.ComponentModel.DataAnnotations;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

/// <summary>
/// The editable fields of a product approval and its relations (products with their manufacturers,
/// product groups, product standards and CPR groups).
/// </summary>
public class ProductApprovalUpdateDto
{
    /// <summary>The typed-in number; database-allocated types get theirs on create.</summary>
    public string? Number { get; set; }

    public string? Name { get; set; }

    [Range(1, int.MaxValue)]
    public int ApprovalStatusId { get; set; }

    public bool UnderRevision { get; set; }

    public DateTime? ValidToDate { get; set; }

    public int? ControlProjectId { get; set; }

    public int? HolderId { get; set; }

    public int? HolderContactId { get; set; }

    public int? ApprovalOfficerId { get; set; }

    public int? HeadOfResearchId { get; set; }

    public List<ProductApprovalProductValue> Products { get; set; } = [];

    public List<int> ProductGroupIds { get; set; } = [];

    public List<int> ProductStandardIds { get; set; } = [];

    public List<int> CprGroupIds { get; set; } = [];
}

/// <summary>A new product approval: the editable fields and its type.</summary>
public class ProductApprovalCreateDto : ProductApprovalUpdateDto
{
    [EnumDataType(typeof(ApprovalTypeId))]
    public ApprovalTypeId ApprovalTypeId { get; set; }
}

/// <summary>
/// What the reference check of a create or an update asks the repository about. ApprovalId is null on create.
/// </summary>
public sealed record ProductApprovalReferenceQuery(
    int? ApprovalId,
    int? ControlProjectId,
    int? HolderId,
    int? HolderContactId,
    IReadOnlyList<int> EmployeeIds,
    IReadOnlyList<int> ProductGroupIds,
    IReadOnlyList<int> ProductStandardIds,
    IReadOnlyList<int> CprGroupIds,
    IReadOnlyList<int> CompanyIds,
    IReadOnlyList<int> ExistingProductIds);

/// <summary>
/// A change of status or revision flag, which the repository carries over to the approval's duplicates.
/// </summary>
public sealed record ProductApprovalStatusPropagation(
    int ApprovalStatusId,
    bool UnderRevision,
    bool StatusChanged,
    bool UnderRevisionChanged)
{
    public bool HasChanges => StatusChanged || UnderRevisionChanged;

    public static ProductApprovalStatusPropagation Capture(
        int currentStatusId,
        bool currentUnderRevision,
        int requestedStatusId,
        bool requestedUnderRevision) =>
        new(requestedStatusId,
            requestedUnderRevision,
            currentStatusId != requestedStatusId,
            currentUnderRevision != requestedUnderRevision);
}
