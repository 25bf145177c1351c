/*
 * Exposes GTIN link operations for a product approval by binding the GTIN repository's methods
 * into a shared ProductApprovalIdentifierMutation. That shared class does the existence check and
 * result mapping. Each public method here is a one-line pass-through, so empty-list validation and
 * conflict reporting happen there.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ProductApprovals;

public sealed class ProductApprovalGtinMutationService
{
    private readonly ProductApprovalIdentifierMutation<ProductApprovalGtinDto> _mutation;

    public ProductApprovalGtinMutationService(IProductApprovalGtinRepository repository)
    {
        // Delegate order must match the constructor: exists, add, remove one, remove many. "gtin"
        // is the identifier name used in messages, shown as "Gtin" in single-removal errors.
        _mutation = new ProductApprovalIdentifierMutation<ProductApprovalGtinDto>(
            repository.ProductApprovalExistsAsync,
            repository.AddGtinsAsync,
            repository.RemoveGtinAsync,
            repository.RemoveGtinsAsync,
            "gtin");
    }

    public Task<Result<IReadOnlyList<ProductApprovalGtinDto>>> AddGtinsToProductApprovalAsync(
        int productApprovalId,
        string[] gtinNumbers,
        CancellationToken cancellationToken)
    {
        return _mutation.AddAsync(productApprovalId, gtinNumbers, cancellationToken);
    }

    public Task<Result> RemoveGtinFromProductApprovalAsync(int productApprovalId, int gtinId, CancellationToken cancellationToken)
    {
        return _mutation.RemoveAsync(productApprovalId, gtinId, cancellationToken);
    }

    public Task<Result<BulkDeleteResult>> RemoveMultipleGtinsFromProductApprovalAsync(
        int productApprovalId,
        int[] gtinIds,
        CancellationToken cancellationToken)
    {
        return _mutation.RemoveMultipleAsync(productApprovalId, gtinIds, cancellationToken);
    }
}
