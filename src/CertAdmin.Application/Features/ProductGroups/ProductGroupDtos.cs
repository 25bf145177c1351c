namespace CertAdmin.Application.Features.ProductGroups;

public class ProductGroupCreateUpdateDto
{
    public string Name { get; set; } = null!;

    public string? EnName { get; set; }

    public int? ParentId { get; set; }
}

// Read models that the caller's queries fill; this layer reads no member.

/// <summary>An approval that uses the product group.</summary>
public class ProductGroupApprovalUsageDto
{
    public int ApprovalId { get; set; }

    public string ApprovalTypeCode { get; set; } = string.Empty;

    public string ApprovalNumber { get; set; } = string.Empty;

    public string? ApprovalName { get; set; }
}

/// <summary>A category (a root of the product group tree) and which of the asked-for product groups fall in it.</summary>
public class ProductGroupCategorySummaryDto
{
    public int CategoryId { get; set; }

    public string CategoryName { get; set; } = string.Empty;

    public List<int> ProductGroupIds { get; set; } = [];
}
