namespace CertAdmin.Application.Features.ProductApprovals;

// The related rows of a product approval. The caller's queries fill them; this layer reads only a
// product group's place in the group tree.

public class ProductGroupDto
{
    public int Id { get; set; }

    public int? ParentId { get; set; }
}

public class ProductDto;

public class ProductStandardDto;

public class CprGroupDto;

public class ControlProjectDto;

public class GtinDto
{
    public int? Id { get; set; }
    public string? Number { get; set; }
    public List<ProductApprovalGtinDto>? ProductApprovalGtins { get; set; }
}
