/*
 * Three checks run before any file is uploaded: at least one file is given, the section is known,
 * and an employee scope is resolved. FileUploadService receives a storage-key builder, a metadata
 * builder and a callback. The callback writes the entries and saves the staged e-mails with the
 * token the service hands it, so the e-mails are saved alongside the entries.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Outbox;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Documents;
using CertAdmin.Application.Features.Notifications;
using CertAdmin.Application.Storage;

namespace CertAdmin.Application.Features.RevisionChecklists.CreateRevisionChecklistEntries;

/// <summary>
/// Posts a checklist section's entries with uploaded files: uploads each file under the section's storage
/// key, then creates the entries and stages the notification e-mails in one transaction.
/// </summary>
public sealed class CreateRevisionChecklistEntriesUseCase(
    IRevisionChecklistEntryQuery query,
    IRevisionChecklistEntryRepository repository,
    FileUploadService fileUploadService,
    RevisionChecklistNotificationEmailSender emailSender,
    IOutboxWriter outboxWriter,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<Result<IReadOnlyList<RevisionChecklistTaskMessageDto>>> ExecuteAsync(
        int sectionId,
        int? taskId,
        string text,
        bool isInternal,
        int? replyToMessageId,
        IReadOnlyList<FileUploadItem> files,
        string author,
        string authorEmail,
        CancellationToken cancellationToken)
    {
        // A null list and an empty list are both refused.
        if (files is null || files.Count == 0)
        {
            return Result.ValidationFailed<IReadOnlyList<RevisionChecklistTaskMessageDto>>("Velg minst én fil.");
        }

        // The context supplies the company, approval number and approval id used in every file's
        // key and metadata. A null context means the section was not found.
        var context = await query.GetRevisionChecklistAttachmentStorageContextAsync(sectionId, cancellationToken);
        if (context is null)
        {
            return Result.NotFound<IReadOnlyList<RevisionChecklistTaskMessageDto>>("Fant ikke seksjonen");
        }

        var scope = await RevisionChecklistNotificationScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (scope is Result<UserNotificationVisibilityScope>.Failed failed)
        {
            return new Result<IReadOnlyList<RevisionChecklistTaskMessageDto>>.Failed(failed.Failure);
        }

        // Each file's key combines the section's company, approval number, section id and file
        // name. Its metadata holds the approval id as an invariant-culture string and the original
        // file name.
        var entries = await fileUploadService.ExecuteAsync(
            files,
            (_, file) => StorageKeyGenerator.GenerateRevisionChecklistMessageFileKey(
                context.CompanyId, context.CompanyName, context.ApprovalNumber, sectionId, file.FileName),
            (_, file) => new Dictionary<string, string>
            {
                ["ApprovalId"] = context.ApprovalId.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ["OriginalFileName"] = file.FileName
            },
            async (uploaded, transactionCancellationToken) =>
            {
                // All uploaded files go into one call with the same text, task, reply target,
                // author and notification scope.
                var created = await repository.CreateEntriesAsync(
                    sectionId,
                    taskId,
                    text,
                    isInternal,
                    replyToMessageId,
                    uploaded.Select(file => new RevisionChecklistEntryFileMetadata(
                        file.FileName, file.ContentType, file.StorageKey!, file.FileData!)).ToList(),
                    author,
                    authorEmail,
                    scope.Value,
                    transactionCancellationToken);
                // Staging does nothing when checklist mail is switched off. SaveStagedAsync still
                // runs inside the same callback.
                emailSender.StageForDelivery(created.NotificationEmails, outboxWriter);
                await outboxWriter.SaveStagedAsync(transactionCancellationToken);
                return created.Entries;
            },
            cancellationToken);
        return Result.Success(entries);
    }
}
