/*
 * Checks product-standard names and maps the repository's answers to Result values. Names are
 * trimmed, must not be empty and must not clash with another standard, and a standard still in use
 * is never deleted. Update and delete look the standard up first and hand the loaded entity to the
 * repository.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ProductApprovals;

/// <summary>
/// Creates, renames and deletes product standards.
/// </summary>
public sealed class ProductStandardMutationService(IProductStandardRepository repository)
{
    public async Task<Result<ProductStandardDto>> CreateAsync(string name, CancellationToken cancellationToken)
    {
        // A null or whitespace-only name trims to null or empty, so the next check fails it; for
        // example, "  " becomes "".
        var trimmed = name?.Trim();
        if (string.IsNullOrEmpty(trimmed))
        {
            return Result.ValidationFailed<ProductStandardDto>("Navn på produktstandard må fylles ut.");
        }

        // The trimmed name is both checked and stored, so surrounding spaces never reach the
        // repository.
        if (await repository.NameExistsAsync(trimmed, cancellationToken))
        {
            return Result.Conflict<ProductStandardDto>($"Produktstandarden {trimmed} finnes allerede.");
        }

        return Result.Success(await repository.CreateAsync(trimmed, cancellationToken));
    }

    public async Task<Result<ProductStandardDto>> UpdateAsync(int id, string name, CancellationToken cancellationToken)
    {
        var trimmed = name?.Trim();
        if (string.IsNullOrEmpty(trimmed))
        {
            return Result.ValidationFailed<ProductStandardDto>("Navn på produktstandard må fylles ut.");
        }

        var productStandard = await repository.GetAsync(id, cancellationToken);
        if (productStandard is null)
        {
            return Result.NotFound<ProductStandardDto>($"Fant ikke produktstandard med ID {id}.");
        }

        // Runs after the not-found check, so an unknown id reports not found even when the name
        // clashes.
        if (await repository.NameExistsForOtherIdAsync(trimmed, id, cancellationToken))
        {
            return Result.Conflict<ProductStandardDto>($"Produktstandarden {trimmed} finnes allerede.");
        }

        return Result.Success(await repository.UpdateAsync(productStandard, trimmed, cancellationToken));
    }

    public async Task<Result> DeleteAsync(int id, CancellationToken cancellationToken)
    {
        var productStandard = await repository.GetAsync(id, cancellationToken);
        if (productStandard is null)
        {
            return Result.NotFound($"Fant ikke produktstandard med ID {id}.");
        }

        // A standard that is still in use gives a conflict and is left in place.
        if (await repository.IsInUseAsync(id, cancellationToken))
        {
            return Result.Conflict("Produktstandarden er i bruk og kan ikke slettes.");
        }

        await repository.DeleteAsync(productStandard, cancellationToken);
        return Result.Success();
    }
}
