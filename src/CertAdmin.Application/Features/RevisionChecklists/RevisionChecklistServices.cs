/*
 * Serves revision checklists through three services. Reading one checklist and every write return
 * a Result rather than throwing for expected outcomes. Reads go straight to
 * IRevisionChecklistQuery, and a missing checklist becomes NotFound. Creation and update check the
 * approval inside unitOfWork.ExecuteInTransactionAsync and stage the change on the mutation
 * repository. Only after that call returns do they reload the checklist through the query to build
 * the returned DTO. State changes switch active flags and set task approvals and notes on entities
 * loaded inside a transaction.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;

namespace CertAdmin.Application.Features.RevisionChecklists;

/// <summary>Narrows the revision-checklist list to one approval's checklists.</summary>
public class RevisionChecklistFilterDto
{
    public int? ApprovalId { get; set; }
}

/// <summary>
/// Reads revision checklists: a filtered list, or one.
/// </summary>
public sealed class RevisionChecklistReadService(IRevisionChecklistQuery query)
{
    /// <summary>
    /// Passes the filter, null included, straight to the query; nothing is wrapped in a Result, so
    /// this method produces no not-found case.
    /// </summary>
    public Task<List<RevisionChecklistDto>> GetRevisionChecklistsAsync(
        RevisionChecklistFilterDto? filter = null,
        CancellationToken cancellationToken = default) =>
        query.GetRevisionChecklistsAsync(filter, cancellationToken);

    /// <summary>
    /// A null from the query becomes NotFound with a fixed message; any other value is wrapped as
    /// Success.
    /// </summary>
    public async Task<Result<RevisionChecklistDto>> GetRevisionChecklistAsync(int id, CancellationToken cancellationToken = default)
    {
        var checklist = await query.GetRevisionChecklistAsync(id, cancellationToken);
        return checklist is null
            ? Result.NotFound<RevisionChecklistDto>("Fant ikke sjekkliste")
            : Result.Success(checklist);
    }
}

/// <summary>
/// Creates and updates a revision checklist with its sections and tasks.
/// </summary>
public sealed class RevisionChecklistMutationService(
    IRevisionChecklistMutationRepository repository,
    IRevisionChecklistQuery query,
    IUnitOfWork unitOfWork,
    TimeProvider timeProvider)
{
    /// <summary>
    /// Order matters: the approval must exist as a product or person approval and must have no
    /// checklist yet before creation is staged. The returned DTO comes from a fresh read after the
    /// transaction call returns, not from the staged entity.
    /// </summary>
    public async Task<Result<RevisionChecklistDto>> CreateRevisionChecklistAsync(
        RevisionChecklistCreateDto dto,
        string approvedBy,
        CancellationToken cancellationToken = default)
    {
        var created = await unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            // Person approvals are checked only when no product approval has this ID, because &&
            // stops at the first false operand.
            if (!await query.ProductApprovalExistsAsync(dto.ApprovalId, transactionCancellationToken)
                && !await query.PersonApprovalExistsAsync(dto.ApprovalId, transactionCancellationToken))
            {
                return Result.NotFound<Domain.Model.RevisionChecklist>($"Fant ikke godkjenning med ID {dto.ApprovalId}.");
            }

            // A second checklist for the same approval is a Conflict, not a replacement.
            if (await repository.AnyChecklistForApprovalAsync(dto.ApprovalId, transactionCancellationToken))
            {
                return Result.Conflict<Domain.Model.RevisionChecklist>("Godkjenningen har allerede en sjekkliste.");
            }

            // The creation time is the UTC now of the injected TimeProvider, and dto.IsActive is
            // also passed separately as the active flag.
            return Result.Success(repository.StageCreateRevisionChecklist(dto, timeProvider.GetUtcNow().UtcDateTime, dto.IsActive, approvedBy));
        }, cancellationToken);

        // A failure keeps its Failure and is rewrapped into the DTO-typed result; a success
        // reloads the checklist by the staged entity's Id.
        return created is Result<Domain.Model.RevisionChecklist>.Failed failed
            ? new Result<RevisionChecklistDto>.Failed(failed.Failure)
            : await ReadAsync(created.Value.Id, cancellationToken);
    }

    public async Task<Result<RevisionChecklistDto>> UpdateRevisionChecklistAsync(
        int id,
        RevisionChecklistUpdateDto dto,
        string approvedBy,
        CancellationToken cancellationToken = default)
    {
        // Checked before any transaction, so a mismatch does no data work; for example, version 1
        // sent while CurrentIdentityContractVersion is 2 gives ValidationFailed.
        if (dto.IdentityContractVersion != RevisionChecklistUpdateDto.CurrentIdentityContractVersion)
        {
            return Result.ValidationFailed<RevisionChecklistDto>(
                $"Ukjent versjon {dto.IdentityContractVersion}; bare versjon {RevisionChecklistUpdateDto.CurrentIdentityContractVersion} støttes.");
        }

        var updated = await unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            var context = await repository.GetRevisionChecklistUpdateContextAsync(id, transactionCancellationToken);
            if (context is null)
            {
                return Result.NotFound("Fant ikke sjekkliste");
            }

            // The DTO's ApprovalId must match the stored one, so an update cannot move a checklist
            // to another approval; it reports Conflict instead.
            if (context.Checklist.ApprovalId != dto.ApprovalId)
            {
                return Result.Conflict("Sjekklisten tilhører en annen godkjenning.");
            }

            repository.StageUpdateRevisionChecklist(context, dto, timeProvider.GetUtcNow().UtcDateTime, approvedBy);
            // Queued after the checklist update in the same transaction, keyed by the id parameter
            // rather than anything in the DTO.
            await repository.StageActiveTaskRecalculationAsync(id, transactionCancellationToken);
            return Result.Success();
        }, cancellationToken);

        // Uses the same rewrapping as creation: a non-generic failure keeps its Failure, and a
        // success rereads the checklist by id.
        return updated is Result.Failed failed
            ? new Result<RevisionChecklistDto>.Failed(failed.Failure)
            : await ReadAsync(id, cancellationToken);
    }

    /// <summary>
    /// Called only after the write call has returned successfully; a null reload throws
    /// InvalidOperationException instead of returning NotFound.
    /// </summary>
    private async Task<Result<RevisionChecklistDto>> ReadAsync(int id, CancellationToken cancellationToken) =>
        Result.Success(await query.GetRevisionChecklistAsync(id, cancellationToken)
            ?? throw new InvalidOperationException($"Revision checklist {id} committed but could not be reloaded."));
}

/// <summary>
/// Changes the state of checklists and tasks: the active checklist of an approval, the active task among
/// its siblings, a task's approvals and its notes.
/// </summary>
public sealed class RevisionChecklistStateService(
    IRevisionChecklistStateRepository repository,
    IRevisionChecklistMutationRepository mutationRepository,
    IUnitOfWork unitOfWork,
    TimeProvider timeProvider)
{
    /// <summary>
    /// Sets IsActive on every checklist in the loaded context: true for the one that is the same
    /// instance as context.Target and false for all the rest, so at most one of them stays active.
    /// No repository call follows; only the loaded objects are changed.
    /// </summary>
    public Task<Result> ActivateChecklistAsync(int checklistId, CancellationToken cancellationToken = default) =>
        unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            if (await repository.GetChecklistActivationContextAsync(checklistId, transactionCancellationToken) is not { } context)
            {
                return Result.NotFound("Fant ikke sjekkliste");
            }

            foreach (var checklist in context.Checklists)
            {
                checklist.IsActive = ReferenceEquals(checklist, context.Target);
            }

            return Result.Success();
        }, cancellationToken);

    /// <summary>
    /// Follows the same pattern for tasks: compared by reference, Target must be the very instance
    /// held in context.Tasks to be switched on, and every other task is switched off.
    /// </summary>
    public Task<Result> ActivateTaskAsync(int taskId, CancellationToken cancellationToken = default) =>
        unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            if (await repository.GetTaskActivationContextAsync(taskId, transactionCancellationToken) is not { } context)
            {
                return Result.NotFound("Fant ikke oppgave");
            }

            foreach (var task in context.Tasks)
            {
                task.IsActive = ReferenceEquals(task, context.Target);
            }

            return Result.Success();
        }, cancellationToken);

    public Task<Result> UpdateTaskApprovalAsync(
        int taskId,
        RevisionChecklistTaskApprovalUpdateDto dto,
        string approvedBy,
        CancellationToken cancellationToken = default)
    {
        // Checked before the transaction: a missing kind, a value outside the enum's defined
        // members, or a missing Approved flag fails validation without touching data. For example,
        // a kind cast from an undefined integer fails Enum.IsDefined.
        if (dto.ApprovalKind is not { } kind || !Enum.IsDefined(kind) || dto.Approved is not bool approved)
        {
            return Task.FromResult(Result.ValidationFailed("Godkjenningstype og status må oppgis."));
        }

        return unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            var context = await mutationRepository.GetRevisionChecklistTaskUpdateContextAsync(taskId, transactionCancellationToken);
            if (context is null)
            {
                return Result.NotFound("Fant ikke oppgave");
            }

            var task = context.Task;
            // Approving stores the caller and the UTC now; unapproving sets the flag false and
            // clears both to null.
            var by = approved ? approvedBy : null;
            DateTime? at = approved ? timeProvider.GetUtcNow().UtcDateTime : null;
            // Any defined kind other than ProjectLeader writes the quality-assurer fields.
            if (kind == RevisionChecklistTaskApprovalKind.ProjectLeader)
            {
                (task.ProjectLeaderApproved, task.ProjectLeaderApprovedBy, task.ProjectLeaderApprovedAt) = (approved, by, at);
            }
            else
            {
                (task.QualityAssurerApproved, task.QualityAssurerApprovedBy, task.QualityAssurerApprovedAt) = (approved, by, at);
            }

            // The recalculation is keyed by the checklist id from the task's update context and is
            // queued after the approval fields change.
            await mutationRepository.StageActiveTaskRecalculationAsync(context.ChecklistId, transactionCancellationToken);
            return Result.Success();
        }, cancellationToken);
    }

    /// <summary>
    /// Both notes are overwritten with the DTO values as they are, so a null in the DTO clears the
    /// stored note.
    /// </summary>
    public Task<Result> UpdateTaskNotesAsync(
        int taskId,
        RevisionChecklistTaskNotesUpdateDto dto,
        CancellationToken cancellationToken = default) =>
        unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            var task = await repository.GetTaskForUpdateAsync(taskId, transactionCancellationToken);
            if (task is null)
            {
                return Result.NotFound("Fant ikke oppgave");
            }

            task.ProjectLeaderNote = dto.ProjectLeaderNote;
            task.InternalNote = dto.InternalNote;
            return Result.Success();
        }, cancellationToken);
}
