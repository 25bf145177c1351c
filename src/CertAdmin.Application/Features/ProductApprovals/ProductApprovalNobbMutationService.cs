/*
 * Exposes NOBB link operations for a product approval by binding the NOBB repository's methods
 * into a shared ProductApprovalIdentifierMutation. That shared class does the existence check and
 * result mapping. Each public method here is a one-line pass-through, so empty-list validation and
 * conflict reporting happen there.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ProductApprovals;

public sealed class ProductApprovalNobbMutationService
{
    private readonly ProductApprovalIdentifierMutation<ProductApprovalNobbDto> _mutation;

    public ProductApprovalNobbMutationService(IProductApprovalNobbRepository repository)
    {
        // Delegate order must match the constructor: exists, add, remove one, remove many. "nobb"
        // is the identifier name used in messages, shown as "Nobb" in single-removal errors.
        _mutation = new ProductApprovalIdentifierMutation<ProductApprovalNobbDto>(
            repository.ProductApprovalExistsAsync,
            repository.AddNobbsAsync,
            repository.RemoveNobbAsync,
            repository.RemoveNobbsAsync,
            "nobb");
    }

    public Task<Result<IReadOnlyList<ProductApprovalNobbDto>>> AddNobbsToProductApprovalAsync(
        int productApprovalId,
        string[] nobbNumbers,
        CancellationToken cancellationToken)
    {
        return _mutation.AddAsync(productApprovalId, nobbNumbers, cancellationToken);
    }

    public Task<Result> RemoveNobbFromProductApprovalAsync(int productApprovalId, int nobbId, CancellationToken cancellationToken)
    {
        return _mutation.RemoveAsync(productApprovalId, nobbId, cancellationToken);
    }

    public Task<Result<BulkDeleteResult>> RemoveMultipleNobbsFromProductApprovalAsync(
        int productApprovalId,
        int[] nobbIds,
        CancellationToken cancellationToken)
    {
        return _mutation.RemoveMultipleAsync(productApprovalId, nobbIds, cancellationToken);
    }
}
