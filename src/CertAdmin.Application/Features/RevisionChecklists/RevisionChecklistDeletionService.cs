/*
 * Deletes a revision checklist only while it shows no progress, then removes its stored files.
 * Inside one unit-of-work transaction it loads a deletion context. It refuses with Conflict when
 * the checklist is completed or has activity, task history or responsibility history; otherwise it
 * stages the delete and returns the file storage keys. Files are removed only after the
 * transaction delegate returns success, so a missing or refused checklist leaves its files
 * untouched.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Storage;

namespace CertAdmin.Application.Features.RevisionChecklists;

public sealed class RevisionChecklistDeletionService
{
    private readonly IRevisionChecklistDeletionStagingRepository _repository;
    private readonly IUnitOfWork _unitOfWork;
    private readonly IFileStorageProvider _storageProvider;

    public RevisionChecklistDeletionService(
        IRevisionChecklistDeletionStagingRepository repository,
        IUnitOfWork unitOfWork,
        IFileStorageProvider storageProvider)
    {
        _repository = repository;
        _unitOfWork = unitOfWork;
        _storageProvider = storageProvider;
    }

    public async Task<Result> DeleteRevisionChecklistAsync(int id, CancellationToken cancellationToken = default)
    {
        // The delegate returns a typed result so the storage keys can be carried out of the
        // transaction.
        var deleteResult = await _unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            var context = await _repository.GetRevisionChecklistDeletionContextAsync(id, transactionCancellationToken);
            if (context is null)
                return Result.NotFound<RevisionChecklistDeletedStorageKeys>("Fant ikke sjekkliste");

            var checklist = context.Value.Checklist;
            if (checklist.CompletedAt.HasValue ||
                context.Value.HasActivity ||
                context.Value.HasTaskHistory ||
                context.Value.HasResponsibilityHistory)
            {
                return Result.Conflict<RevisionChecklistDeletedStorageKeys>(
                    "Sjekklisten kan ikke slettes fordi den har registrert fremgang eller endringer");
            }

            _repository.StageDeleteRevisionChecklist(checklist);
            return Result.Success(new RevisionChecklistDeletedStorageKeys(context.Value.StorageKeys));
        }, cancellationToken);

        // Re-wraps the typed failure as an untyped Result while keeping the original failure.
        if (deleteResult is Result<RevisionChecklistDeletedStorageKeys>.Failed failed)
            return new Result.Failed(failed.Failure);

        // Drops blank keys and removes duplicates by ordinal comparison. For example, ["a", "a", "
        // ", "b"] leads to deleting "a" and then "b".
        var keys = deleteResult.Value!.StorageKeys
            .Where(key => !string.IsNullOrWhiteSpace(key))
            .Distinct(StringComparer.Ordinal);

        // Deletions run one at a time. An exception here propagates after the database work has
        // already run.
        foreach (var key in keys)
            await _storageProvider.DeleteIfExistsAsync(key, cancellationToken);

        return Result.Success();
    }
}
