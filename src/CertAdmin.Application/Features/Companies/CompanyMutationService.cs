/*
 * Applies company create, update and delete through the repository. Update and delete are first
 * guarded by business rules that return not found, validation or conflict results instead of
 * saving.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// Creates, updates and deletes companies with their addresses and contacts.
/// </summary>
public sealed class CompanyMutationService(ICompanyRepository repository, TimeProvider timeProvider)
{
    public async Task<Result<int>> CreateCompanyAsync(CompanyMutationValues values, CancellationToken cancellationToken)
    {
        return Result.Success(await repository.CreateCompanyAsync(values, cancellationToken));
    }

    public async Task<Result> UpdateCompanyAsync(int id, CompanyMutationValues values, CancellationToken cancellationToken)
    {
        var context = await repository.GetForUpdateAsync(id, cancellationToken);
        if (context is null)
        {
            return Result.NotFound($"Fant ikke selskap med ID {id}.");
        }

        // Refuses a parent that is the company itself or one of its descendants. This check runs
        // before the deactivation check and before anything is saved.
        if (await ParentChainReachesAsync(values.ParentId, id, cancellationToken))
        {
            return Result.ValidationFailed("Et selskap kan ikke ha seg selv eller et av sine datterselskaper som morselskap.");
        }

        // Only an active-to-inactive change is checked, so the approvals query runs only then. The
        // approvals are checked against the local date from TimeProvider.
        if (context.Company.IsActive
            && !values.IsActive
            && await repository.HasActiveApprovalsAsync(id, timeProvider.GetLocalNow().Date, cancellationToken))
        {
            return Result.Conflict("Selskapet har gyldige godkjenninger og kan ikke deaktiveres.");
        }

        await repository.SaveAsync(context, values, cancellationToken);
        return Result.Success();
    }

    public async Task<Result> DeleteCompanyAsync(int id, CancellationToken cancellationToken)
    {
        var context = await repository.GetForDeleteAsync(id, cancellationToken);
        if (context is null)
        {
            return Result.NotFound($"Fant ikke selskap med ID {id}.");
        }

        // Any one of the three kinds of link blocks the delete.
        if (context.HasProductLinks || context.HasApprovalLinks || context.HasContactLinks)
        {
            return Result.Conflict("Selskapet kan ikke slettes fordi det er knyttet til produkter, godkjenninger eller kontaktpersoner.");
        }

        await repository.DeleteAsync(context, cancellationToken);
        return Result.Success();
    }

    /// <summary>Walks up from the chosen parent; true when the chain comes back to the company itself.</summary>
    private async Task<bool> ParentChainReachesAsync(int? parentId, int companyId, CancellationToken cancellationToken)
    {
        // visited stops the walk if the stored chain already loops without passing this company.
        // Example: company 5 given parent 7, whose parent is 5, checks 7, then fetches 5 and
        // returns true. A null parent, or a node with no parent, ends the walk with false.
        var visited = new HashSet<int>();
        while (parentId is int currentId && visited.Add(currentId))
        {
            if (currentId == companyId)
            {
                return true;
            }

            parentId = (await repository.GetParentNodeAsync(currentId, cancellationToken))?.ParentId;
        }

        return false;
    }
}
