/*
 * Exposes NRF link operations for a product approval by binding the NRF repository's methods into
 * a shared ProductApprovalIdentifierMutation. That shared class does the existence check and
 * result mapping. Each public method here is a one-line pass-through, so empty-list validation and
 * conflict reporting happen there.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ProductApprovals;

public sealed class ProductApprovalNrfMutationService
{
    private readonly ProductApprovalIdentifierMutation<ProductApprovalNrfDto> _mutation;

    public ProductApprovalNrfMutationService(IProductApprovalNrfRepository repository)
    {
        // Delegate order must match the constructor: exists, add, remove one, remove many. "nrf"
        // is the identifier name used in messages, shown as "Nrf" in single-removal errors.
        _mutation = new ProductApprovalIdentifierMutation<ProductApprovalNrfDto>(
            repository.ProductApprovalExistsAsync,
            repository.AddNrfsAsync,
            repository.RemoveNrfAsync,
            repository.RemoveNrfsAsync,
            "nrf");
    }

    public Task<Result<IReadOnlyList<ProductApprovalNrfDto>>> AddNrfsToProductApprovalAsync(
        int productApprovalId,
        string[] nrfNumbers,
        CancellationToken cancellationToken)
    {
        return _mutation.AddAsync(productApprovalId, nrfNumbers, cancellationToken);
    }

    public Task<Result> RemoveNrfFromProductApprovalAsync(int productApprovalId, int nrfId, CancellationToken cancellationToken)
    {
        return _mutation.RemoveAsync(productApprovalId, nrfId, cancellationToken);
    }

    public Task<Result<BulkDeleteResult>> RemoveMultipleNrfsFromProductApprovalAsync(
        int productApprovalId,
        int[] nrfIds,
        CancellationToken cancellationToken)
    {
        return _mutation.RemoveMultipleAsync(productApprovalId, nrfIds, cancellationToken);
    }
}
