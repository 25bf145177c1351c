/*
 * Product group persistence. It loads one group, reads the parent map, and checks whether a group
 * has approval links or child groups. It creates from a ProductGroupCreateUpdateDto and updates or
 * deletes a loaded entity.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Domain.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.ProductGroups;

public interface IProductGroupRepository
{
    Task<ProductGroup> GetAsync(int productGroupId, CancellationToken cancellationToken);

    /// <summary>
    /// Maps group ids to nullable parent ids and takes no filter, so the whole hierarchy comes back
    /// in one call.
    /// </summary>
    Task<IReadOnlyDictionary<int, int?>> GetParentIdsByIdAsync(
        CancellationToken cancellationToken);

    Task<bool> IsLinkedToProductApprovalAsync(int productGroupId, CancellationToken cancellationToken);

    Task<bool> HasChildrenAsync(int productGroupId, CancellationToken cancellationToken);

    Task<ProductGroupDto> CreateAsync(ProductGroupCreateUpdateDto productGroup,
        CancellationToken cancellationToken);

    Task<ProductGroupDto> UpdateAsync(ProductGroup productGroup, ProductGroupCreateUpdateDto update,
        CancellationToken cancellationToken);

    Task DeleteAsync(ProductGroup productGroup, CancellationToken cancellationToken);
}
