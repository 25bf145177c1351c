/*
 * Wraps the repository's discipline and standard writes in Results. Updates and deletes first load
 * the entity by id and answer not found when it is absent. Deletes also answer conflict while the
 * associations report any use, so the repository delete runs only after both checks pass.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ApprovalDisciplines;

/// <summary>
/// Creates, updates and deletes approval disciplines and approval standards.
/// </summary>
public sealed class ApprovalDisciplineMutationService(IApprovalDisciplineRepository repository)
{
    /// <summary>
    /// Creation runs no checks here; whatever the repository returns is wrapped as a success.
    /// </summary>
    public async Task<Result<ApprovalDisciplineDto>> CreateApprovalDisciplineAsync(
        ApprovalDisciplineCreateUpdateDto dto, CancellationToken cancellationToken) =>
        Result.Success(await repository.CreateApprovalDisciplineAsync(dto, cancellationToken));

    public async Task<Result<ApprovalDisciplineDto>> UpdateApprovalDisciplineAsync(
        int id, ApprovalDisciplineCreateUpdateDto dto, CancellationToken cancellationToken)
    {
        // The loaded discipline, not the id, is handed to the repository's update.
        var discipline = await repository.GetApprovalDisciplineAsync(id, cancellationToken);
        return discipline is null
            ? Result.NotFound<ApprovalDisciplineDto>($"Fant ikke fagområde med ID {id}.")
            : Result.Success(await repository.UpdateApprovalDisciplineAsync(discipline, dto, cancellationToken));
    }

    public async Task<Result> DeleteApprovalDisciplineAsync(int id, CancellationToken cancellationToken)
    {
        var discipline = await repository.GetApprovalDisciplineAsync(id, cancellationToken);
        if (discipline is null)
        {
            return Result.NotFound($"Fant ikke fagområde med ID {id}.");
        }

        // IsInUse is true when any of the person approval, scope or standard counts is above zero;
        // a discipline with one standard cannot be deleted until that standard is gone.
        if ((await repository.GetApprovalDisciplineAssociationsAsync(id, cancellationToken)).IsInUse)
        {
            return Result.Conflict("Fagområdet er i bruk og kan ikke slettes.");
        }

        // The delete runs only after the existence and in-use checks have both passed.
        await repository.DeleteApprovalDisciplineAsync(discipline, cancellationToken);
        return Result.Success();
    }

    public async Task<Result<ApprovalStandardDto>> CreateApprovalStandardAsync(
        ApprovalStandardCreateUpdateDto dto, CancellationToken cancellationToken) =>
        Result.Success(await repository.CreateApprovalStandardAsync(dto, cancellationToken));

    public async Task<Result<ApprovalStandardDto>> UpdateApprovalStandardAsync(
        int id, ApprovalStandardCreateUpdateDto dto, CancellationToken cancellationToken)
    {
        // As with disciplines, the loaded standard is handed to the update, and a missing id
        // answers not found.
        var standard = await repository.GetApprovalStandardAsync(id, cancellationToken);
        return standard is null
            ? Result.NotFound<ApprovalStandardDto>($"Fant ikke standard med ID {id}.")
            : Result.Success(await repository.UpdateApprovalStandardAsync(standard, dto, cancellationToken));
    }

    public async Task<Result> DeleteApprovalStandardAsync(int id, CancellationToken cancellationToken)
    {
        var standard = await repository.GetApprovalStandardAsync(id, cancellationToken);
        if (standard is null)
        {
            return Result.NotFound($"Fant ikke standard med ID {id}.");
        }

        // Standards use the same associations record, so any count above zero blocks the delete.
        if ((await repository.GetApprovalStandardAssociationsAsync(id, cancellationToken)).IsInUse)
        {
            return Result.Conflict("Standarden er i bruk og kan ikke slettes.");
        }

        await repository.DeleteApprovalStandardAsync(standard, cancellationToken);
        return Result.Success();
    }
}
