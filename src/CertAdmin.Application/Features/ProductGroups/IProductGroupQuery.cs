/*
 * Returns all product groups as ProductGroupDto items.
 */
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.ProductGroups;

public interface IProductGroupQuery
{
    Task<List<ProductGroupDto>> GetProductGroupsAsync(CancellationToken cancellationToken);
}
