/*
 * Product standard persistence. It checks name uniqueness for creating and, leaving out a given
 * id, for renaming, and it also loads an entity and checks whether a standard is in use. Update
 * and delete act on a loaded ProductStandard rather than an id.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductStandardRepository
{
    Task<bool> NameExistsAsync(string name, CancellationToken cancellationToken);
    Task<bool> NameExistsForOtherIdAsync(string name, int id, CancellationToken cancellationToken);
    Task<ProductStandard> GetAsync(int id, CancellationToken cancellationToken);
    Task<bool> IsInUseAsync(int id, CancellationToken cancellationToken);
    Task<ProductStandardDto> CreateAsync(string name, CancellationToken cancellationToken);
    Task<ProductStandardDto> UpdateAsync(ProductStandard productStandard, string name, CancellationToken cancellationToken);
    Task DeleteAsync(ProductStandard productStandard, CancellationToken cancellationToken);
}
