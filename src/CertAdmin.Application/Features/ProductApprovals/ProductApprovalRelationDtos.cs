namespace CertAdmin.Application.Features.ProductApprovals;

// The related rows of a product approval. The caller's queries fill them; this layer reads only a
// product group's place in the group tree.

public class ProductGroupDto
{
    public int Id { get; set; }

    public int? ParentId { get; set; }
}

public class ProductDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? EnName { get; set; }

    /// <summary>The product's manufacturers.</summary>
    public List<int> CompanyIds { get; set; } = [];
}

public class ProductStandardDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}

public class CprGroupDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}

/// <summary>The project that controls the approval.</summary>
public class ControlProjectDto
{
    public int Id { get; set; }

    public string Number { get; set; } = string.Empty;

    public string? Name { get; set; }
}

public class GtinDto
{
    public int? Id { get; set; }
    public string? Number { get; set; }
    public List<ProductApprovalGtinDto>? ProductApprovalGtins { get; set; }
}
