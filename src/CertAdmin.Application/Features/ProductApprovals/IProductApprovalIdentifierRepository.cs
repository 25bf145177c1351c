using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

/// <summary>
/// Persistence boundary for registry numbers attached to a product approval. Callers identify
/// identifiers by id and never receive entities or mutate tables directly.
/// </summary>
public interface IProductApprovalIdentifierRepository<TDto>
{
    /// <summary>
    /// Verifies the existence of the target product approval without exposing the underlying model.
    /// </summary>
    Task<bool> ProductApprovalExistsAsync(
        int productApprovalId,
        CancellationToken cancellationToken);

    /// <summary>
    /// Adds numbers as a batch and returns the resulting identifiers.
    /// </summary>
    Task<List<TDto>> AddAsync(
        int productApprovalId,
        string[] numbers,
        CancellationToken cancellationToken);

    /// <summary>
    /// Removes the relationship between the product approval and the identifier. Returns whether a
    /// relationship was removed.
    /// </summary>
    Task<bool> RemoveAsync(
        int productApprovalId,
        int identifierId,
        CancellationToken cancellationToken);

    /// <summary>
    /// Removes identifier relationships for a single product approval.
    /// </summary>
    Task<BulkDeleteResult> RemoveMultipleAsync(
        int productApprovalId,
        int[] identifierIds,
        CancellationToken cancellationToken);
}
