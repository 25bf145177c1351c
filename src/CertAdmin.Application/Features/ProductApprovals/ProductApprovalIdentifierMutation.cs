/*
 * Holds shared add and remove logic for linking identifier numbers to a product approval. Storage
 * comes in as delegates, which the GTIN, NOBB and NRF services each bind to their own repository.
 * Every operation first confirms that the approval exists and returns not-found otherwise. Bulk
 * removal also rejects a null or empty id array before any delegate call. Repository outcomes
 * become Result values with Norwegian messages that embed the identifier name.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ProductApprovals;

internal sealed class ProductApprovalIdentifierMutation<TDto>
{
    private readonly Func<int, CancellationToken, Task<bool>> productApprovalExists;
    private readonly Func<int, string[], CancellationToken, Task<List<TDto>>> add;
    private readonly Func<int, int, CancellationToken, Task<bool>> remove;
    private readonly Func<int, int[], CancellationToken, Task<BulkDeleteResult>> removeMultiple;
    private readonly string identifierName;

    public ProductApprovalIdentifierMutation(
        Func<int, CancellationToken, Task<bool>> productApprovalExists,
        Func<int, string[], CancellationToken, Task<List<TDto>>> add,
        Func<int, int, CancellationToken, Task<bool>> remove,
        Func<int, int[], CancellationToken, Task<BulkDeleteResult>> removeMultiple,
        string identifierName)
    {
        this.productApprovalExists = productApprovalExists;
        this.add = add;
        this.remove = remove;
        this.removeMultiple = removeMultiple;
        this.identifierName = identifierName;
    }

    public async Task<Result<IReadOnlyList<TDto>>> AddAsync(
        int productApprovalId,
        string[] numbers,
        CancellationToken cancellationToken)
    {
        if (!await productApprovalExists(productApprovalId, cancellationToken))
        {
            return Result.NotFound<IReadOnlyList<TDto>>($"Fant ikke produktgodkjenning med ID {productApprovalId}.");
        }

        // The numbers go to the add delegate unchanged, and the returned List is exposed as
        // IReadOnlyList.
        return Result.Success<IReadOnlyList<TDto>>(await add(productApprovalId, numbers, cancellationToken));
    }

    public async Task<Result> RemoveAsync(
        int productApprovalId,
        int identifierId,
        CancellationToken cancellationToken)
    {
        if (!await productApprovalExists(productApprovalId, cancellationToken))
        {
            return Result.NotFound($"Fant ikke produktgodkjenning med ID {productApprovalId}.");
        }

        var removed = await remove(productApprovalId, identifierId, cancellationToken);
        // Capitalises only the first character, so "nrf" becomes "Nrf". An empty identifierName
        // makes identifierName[0] throw IndexOutOfRangeException.
        var displayName = char.ToUpperInvariant(identifierName[0]) + identifierName[1..];

        return removed
            ? Result.Success()
            : Result.NotFound($"Fant ikke kobling mellom produktgodkjenning med Id: {productApprovalId} and {displayName} med Id: {identifierId}.");
    }

    public async Task<Result<BulkDeleteResult>> RemoveMultipleAsync(
        int productApprovalId,
        int[] identifierIds,
        CancellationToken cancellationToken)
    {
        // Checked before the existence query, so an empty request triggers no delegate call at
        // all.
        if (identifierIds is null || identifierIds.Length == 0)
        {
            return Result.ValidationFailed<BulkDeleteResult>($"Ingen {identifierName}-IDer oppgitt for sletting");
        }

        if (!await productApprovalExists(productApprovalId, cancellationToken))
        {
            // No removal was attempted, so every requested id is returned under failedIds.
            return Result.NotFound<BulkDeleteResult>(
                $"Fant ikke produktgodkjenning med ID {productApprovalId}.",
                new Dictionary<string, object?> { ["failedIds"] = identifierIds });
        }

        var result = await removeMultiple(productApprovalId, identifierIds, cancellationToken);

        // Only a total failure is a conflict. With 0 succeeded and 3 failed, the result is
        // Conflict carrying the errors and failed ids. With 2 succeeded and 1 failed, it is still
        // Success, and the partial counts stay inside BulkDeleteResult.
        return result.FailureCount > 0 && result.SuccessCount == 0
            ? Result.Conflict<BulkDeleteResult>($"Kunne ikke slette noen {identifierName}s", new Dictionary<string, object?>
            {
                ["errors"] = result.Errors,
                ["failedIds"] = result.FailedIds
            })
            : Result.Success(result);
    }
}
