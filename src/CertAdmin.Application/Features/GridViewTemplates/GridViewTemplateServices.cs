/*
 * Resolves the signed-in employee for each grid-view operation and turns a missing or inactive one
 * into a failed Result. Storage keys passed in directly are normalized, and one that normalizes to
 * null fails validation. Reads list the templates visible to the employee together with their head
 * of research. Creates and updates build and check the save data, then refuse a name the employee
 * already uses under that storage key. Work on a template by id goes through an ownership check
 * that tells an unknown template (NotFound) from someone else's (Forbidden). Failures cross result
 * types by re-wrapping their Failure.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.GridViewTemplates;

/// <summary>
/// Lists the saved grid views of one grid that the current employee may see.
/// </summary>
public sealed class GridViewTemplateReadService(
    IGridViewTemplateListQuery listQuery,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<Result<List<GridViewTemplateDto>>> GetTemplatesAsync(string storageKey, CancellationToken cancellationToken)
    {
        // The key is checked before the employee is resolved, so a bad key fails validation
        // without calling the resolver.
        var normalizedStorageKey = GridViewTemplateMutationBuilder.NormalizeStorageKey(storageKey);
        if (normalizedStorageKey is null)
        {
            return Result.ValidationFailed<List<GridViewTemplateDto>>(GridViewTemplateMessages.StorageKeyRequired);
        }

        var employee = await GridViewTemplateMessages.ResolveEmployeeAsync(currentEmployeeResolver, cancellationToken);
        if (employee is Result<GridViewTemplateCurrentEmployee>.Failed failed)
        {
            // A failed Result of the employee type can't be returned as a list result, so its
            // Failure is copied into a new Failed of the right type.
            return new Result<List<GridViewTemplateDto>>.Failed(failed.Failure);
        }

        // Both the employee id and their head-of-research id go into the scope; which templates
        // each one admits is decided by the list query.
        var scope = new GridViewTemplateVisibilityScope(employee.Value.Id, employee.Value.HeadOfResearchId);
        return Result.Success(await listQuery.GetTemplatesAsync(scope, normalizedStorageKey, cancellationToken));
    }
}

/// <summary>
/// Creates, updates and deletes the current employee's saved grid views.
/// </summary>
public sealed class GridViewTemplateMutationService(
    IGridViewTemplateRepository repository,
    IGridViewTemplateMutationFacts mutationFacts,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    private const string NameTaken = "Du har allerede en visningsmal med dette navnet.";
    private const string TemplateNotFound = "Fant ikke visningsmalen.";
    private const string NotOwner = "Du kan bare endre dine egne visningsmaler.";

    public async Task<Result<GridViewTemplateDto>> CreateTemplateAsync(GridViewTemplateSaveDto dto, CancellationToken cancellationToken)
    {
        var employee = await GridViewTemplateMessages.ResolveEmployeeAsync(currentEmployeeResolver, cancellationToken);
        if (employee is Result<GridViewTemplateCurrentEmployee>.Failed failed)
        {
            return new Result<GridViewTemplateDto>.Failed(failed.Failure);
        }

        // BuildAsync validates the request against the employee and mutationFacts, and its failure
        // returns before the name check, so invalid data is not reported as a name conflict.
        var data = await GridViewTemplateMutationBuilder.BuildAsync(mutationFacts, employee.Value, dto, cancellationToken);
        if (data is Result<GridViewTemplateMutationData>.Failed invalid)
        {
            return new Result<GridViewTemplateDto>.Failed(invalid.Failure);
        }

        // Passing null excludes no template, so any template of this employee with the same name
        // under the same storage key counts as taken.
        if (await mutationFacts.TemplateNameExistsAsync(employee.Value.Id, data.Value.StorageKey, data.Value.Name, null, cancellationToken))
        {
            return Result.Conflict<GridViewTemplateDto>(NameTaken);
        }

        return Result.Success(await repository.CreateTemplateAsync(data.Value, employee.Value.Id, cancellationToken));
    }

    public async Task<Result<GridViewTemplateDto>> UpdateTemplateAsync(int id, GridViewTemplateSaveDto dto, CancellationToken cancellationToken)
    {
        // Ownership is resolved before the data is built, so an unknown or foreign template is
        // refused even when the request body is also invalid.
        var employee = await ResolveOwnerAsync(id, cancellationToken);
        if (employee is Result<GridViewTemplateCurrentEmployee>.Failed failed)
        {
            return new Result<GridViewTemplateDto>.Failed(failed.Failure);
        }

        var data = await GridViewTemplateMutationBuilder.BuildAsync(mutationFacts, employee.Value, dto, cancellationToken);
        if (data is Result<GridViewTemplateMutationData>.Failed invalid)
        {
            return new Result<GridViewTemplateDto>.Failed(invalid.Failure);
        }

        // Passing id excludes the template being updated, so saving it again under its own
        // unchanged name is no conflict.
        if (await mutationFacts.TemplateNameExistsAsync(employee.Value.Id, data.Value.StorageKey, data.Value.Name, id, cancellationToken))
        {
            return Result.Conflict<GridViewTemplateDto>(NameTaken);
        }

        return Result.Success(await repository.UpdateTemplateAsync(id, data.Value, employee.Value.Id, cancellationToken));
    }

    public async Task<Result> DeleteTemplateAsync(int id, CancellationToken cancellationToken)
    {
        if (await ResolveOwnerAsync(id, cancellationToken) is Result<GridViewTemplateCurrentEmployee>.Failed failed)
        {
            return new Result.Failed(failed.Failure);
        }

        // A false from the repository also gives NotFound, with the same message as a failed
        // ownership lookup.
        return await repository.DeleteTemplateAsync(id, cancellationToken)
            ? Result.Success()
            : Result.NotFound(TemplateNotFound);
    }

    public async Task<Result<int>> DeleteTemplatesByStorageKeyAsync(string storageKey, CancellationToken cancellationToken)
    {
        var normalizedStorageKey = GridViewTemplateMutationBuilder.NormalizeStorageKey(storageKey);
        if (normalizedStorageKey is null)
        {
            return Result.ValidationFailed<int>(GridViewTemplateMessages.StorageKeyRequired);
        }

        var employee = await GridViewTemplateMessages.ResolveEmployeeAsync(currentEmployeeResolver, cancellationToken);
        if (employee is Result<GridViewTemplateCurrentEmployee>.Failed failed)
        {
            return new Result<int>.Failed(failed.Failure);
        }

        // Only this employee's templates under the key are deleted; the success value is the
        // repository's count.
        return Result.Success(await repository.DeleteTemplatesByStorageKeyAsync(employee.Value.Id, normalizedStorageKey, cancellationToken));
    }

    /// <summary>The current employee, when the template exists and is theirs.</summary>
    private async Task<Result<GridViewTemplateCurrentEmployee>> ResolveOwnerAsync(int id, CancellationToken cancellationToken)
    {
        var employee = await GridViewTemplateMessages.ResolveEmployeeAsync(currentEmployeeResolver, cancellationToken);
        if (employee is Result<GridViewTemplateCurrentEmployee>.Failed)
        {
            // The failed resolution already has the return type, so it is passed back as is.
            return employee;
        }

        var ownership = await mutationFacts.GetTemplateOwnershipAsync(id, cancellationToken);
        if (ownership is null)
        {
            return Result.NotFound<GridViewTemplateCurrentEmployee>(TemplateNotFound);
        }

        // Example: for a template owned by employee 7, caller 9 gets Forbidden, while caller 7
        // gets their own resolved employee back for the update or delete to use.
        return ownership.OwnerEmployeeId == employee.Value.Id
            ? employee
            : Result.Forbidden<GridViewTemplateCurrentEmployee>(NotOwner);
    }
}

internal static class GridViewTemplateMessages
{
    internal const string StorageKeyRequired = "Storage key er påkrevd.";

    /// <summary>The signed-in employee as the grid views see it; Unauthorized when nobody is resolved.</summary>
    internal static async Task<Result<GridViewTemplateCurrentEmployee>> ResolveEmployeeAsync(
        ICurrentEmployeeResolver currentEmployeeResolver,
        CancellationToken cancellationToken)
    {
        // The resolution can fail on its own, and that failure passes through. It can also succeed
        // with no employee, which becomes Unauthorized. Only a present employee is a success.
        var resolution = await GridViewTemplateCurrentEmployeeResolver.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (resolution is Result<GridViewTemplateCurrentEmployeeResolution>.Failed failed)
        {
            return new Result<GridViewTemplateCurrentEmployee>.Failed(failed.Failure);
        }

        return resolution.Value.Employee is { } employee
            ? Result.Success(employee)
            : Result.Unauthorized<GridViewTemplateCurrentEmployee>("Innlogget bruker finnes ikke som aktiv ansatt.");
    }
}
