/*
 * Create writes the entry and its staged notification e-mails inside one unit-of-work transaction.
 * Delete removes the row inside a transaction and deletes the stored file only after that call
 * returns successfully. A download reads from storage when the entry has a storage key, and
 * otherwise from bytes kept with the entry. Employee scope comes from the helper at the end, which
 * turns "no employee" into Unauthorized.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Outbox;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.Notifications;
using CertAdmin.Application.Storage;

namespace CertAdmin.Application.Features.RevisionChecklists;

/// <summary>
/// Posts and deletes the text entries of a checklist section, and downloads an entry's file.
/// </summary>
public sealed class RevisionChecklistEntryMutationService(
    IRevisionChecklistEntryRepository repository,
    IRevisionChecklistEntryQuery query,
    RevisionChecklistNotificationEmailSender emailSender,
    IOutboxWriter outboxWriter,
    ICurrentEmployeeResolver currentEmployeeResolver,
    IUnitOfWork unitOfWork,
    IFileStorageProvider storageProvider)
{
    public async Task<Result<RevisionChecklistTaskMessageDto>> CreateEntryAsync(
        int sectionId,
        RevisionChecklistTaskMessageCreateDto dto,
        string author,
        string authorEmail,
        CancellationToken cancellationToken = default)
    {
        // This path requires text. The file upload path requires files instead.
        if (string.IsNullOrWhiteSpace(dto.Text))
        {
            return Result.ValidationFailed<RevisionChecklistTaskMessageDto>("Meldingen må inneholde tekst.");
        }

        // The scope is resolved before the transaction starts, so a failure here returns before
        // any write.
        var scope = await RevisionChecklistNotificationScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (scope is Result<UserNotificationVisibilityScope>.Failed failed)
        {
            return new Result<RevisionChecklistTaskMessageDto>.Failed(failed.Failure);
        }

        // Entry, staging and outbox save share the transaction token, so the e-mails are written
        // in the same transaction as the entry.
        return Result.Success(await unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            var created = await repository.CreateEntryAsync(
                sectionId, dto.TaskId, dto, author, authorEmail, scope.Value, transactionCancellationToken);
            emailSender.StageForDelivery(created.NotificationEmails, outboxWriter);
            await outboxWriter.SaveStagedAsync(transactionCancellationToken);
            return created.Entry;
        }, cancellationToken));
    }

    public async Task<Result> DeleteEntryAsync(int sectionId, int entryId, CancellationToken cancellationToken = default)
    {
        // The lookup and the staged delete run in one transaction. NotFound or Conflict come back
        // as a result value rather than an exception.
        var deleted = await unitOfWork.ExecuteInTransactionAsync(async transactionCancellationToken =>
        {
            var context = await repository.GetEntryDeletionContextAsync(sectionId, entryId, transactionCancellationToken);
            if (context is not { } found)
            {
                return Result.NotFound<RevisionChecklistDeletedEntry>("Fant ikke meldingen");
            }

            // An entry that has replies cannot be deleted.
            if (found.HasDependentMessages)
            {
                return Result.Conflict<RevisionChecklistDeletedEntry>("Meldingen har svar og kan ikke slettes.");
            }

            await repository.StageDeleteEntryAsync(found.Entry, transactionCancellationToken);
            // A missing storage key becomes an empty string, which skips the storage delete below.
            return Result.Success(new RevisionChecklistDeletedEntry(found.Entry.StorageKey ?? string.Empty));
        }, cancellationToken);

        if (deleted is Result<RevisionChecklistDeletedEntry>.Failed failed)
        {
            return new Result.Failed(failed.Failure);
        }

        // The file is removed only after the row deletion has succeeded, so a failed transaction
        // leaves the file in storage.
        if (!string.IsNullOrWhiteSpace(deleted.Value.StorageKey))
        {
            await storageProvider.DeleteIfExistsAsync(deleted.Value.StorageKey, cancellationToken);
        }

        return Result.Success();
    }

    public async Task<Result<RevisionChecklistMessageFileResult>> GetEntryFileAsync(
        int sectionId,
        int entryId,
        CancellationToken cancellationToken = default)
    {
        var file = await query.GetEntryFileMetadataAsync(sectionId, entryId, cancellationToken);
        if (file is null)
        {
            return Result.NotFound<RevisionChecklistMessageFileResult>("Fant ikke filen");
        }

        // A storage key takes priority over bytes kept with the entry.
        if (!string.IsNullOrWhiteSpace(file.StorageKey))
        {
            return Result.Success(new RevisionChecklistMessageFileResult(
                await storageProvider.DownloadAsync(file.StorageKey, cancellationToken), file.FileName, file.FileType));
        }

        // Stored bytes are wrapped in a read-only stream. Null or empty bytes count as not found,
        // the same as no entry.
        return file.FileData is { Length: > 0 }
            ? Result.Success(new RevisionChecklistMessageFileResult(new MemoryStream(file.FileData, writable: false), file.FileName, file.FileType))
            : Result.NotFound<RevisionChecklistMessageFileResult>("Fant ikke filen");
    }
}

/// <summary>The signed-in employee's notification scope for checklist entries; Unauthorized when nobody is resolved.</summary>
internal static class RevisionChecklistNotificationScope
{
    /// <summary>
    /// Turns a successful resolution that has no scope into Unauthorized, so success always carries
    /// a scope.
    /// </summary>
    internal static async Task<Result<UserNotificationVisibilityScope>> ResolveAsync(
        ICurrentEmployeeResolver currentEmployeeResolver,
        CancellationToken cancellationToken)
    {
        var resolution = await UserNotificationScopeFactory.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (resolution is Result<UserNotificationScopeResolution>.Failed failed)
        {
            return new Result<UserNotificationVisibilityScope>.Failed(failed.Failure);
        }

        return resolution.Value.Scope is { } scope
            ? Result.Success(scope)
            : Result.Unauthorized<UserNotificationVisibilityScope>("Fant ingen aktiv ansatt for innlogget bruker.");
    }
}
