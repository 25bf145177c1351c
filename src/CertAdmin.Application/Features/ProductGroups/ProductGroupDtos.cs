namespace CertAdmin.Application.Features.ProductGroups;

public class ProductGroupCreateUpdateDto
{
    public string Name { get; set; } = null!;

    public string? EnName { get; set; }

    public int? ParentId { get; set; }
}

// Read models that the caller's queries fill; this layer reads no member.

public class ProductGroupApprovalUsageDto;

public class ProductGroupCategorySummaryDto;
