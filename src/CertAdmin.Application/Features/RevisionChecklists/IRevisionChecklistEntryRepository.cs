/*
 * Write contract for checklist section entries: create one entry from a DTO or create several at
 * once, and load an entry's deletion context before staging its removal.
 */
using CertAdmin.Application.Features.Notifications;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistEntryRepository
{
    Task<RevisionChecklistEntryCreateResult> CreateEntryAsync(
        int sectionId,
        int? taskId,
        RevisionChecklistTaskMessageCreateDto dto,
        string author,
        string authorEmail,
        UserNotificationVisibilityScope notificationScope,
        CancellationToken cancellationToken);

    /// <summary>
    /// Takes a single text, internal flag, reply id and author pair together with a list of file
    /// metadata, where CreateEntryAsync takes a single DTO; taskId and replyToMessageId may be
    /// null.
    /// </summary>
    Task<RevisionChecklistEntriesCreateResult> CreateEntriesAsync(
        int sectionId,
        int? taskId,
        string text,
        bool isInternal,
        int? replyToMessageId,
        IReadOnlyList<RevisionChecklistEntryFileMetadata> files,
        string author,
        string authorEmail,
        UserNotificationVisibilityScope notificationScope,
        CancellationToken cancellationToken);

    /// <summary>
    /// The tuple is nullable and carries HasDependentMessages, which a caller can check before
    /// passing Entry to StageDeleteEntryAsync.
    /// </summary>
    Task<(RevisionChecklistTaskMessage Entry, bool HasDependentMessages)?> GetEntryDeletionContextAsync(int sectionId, int entryId, CancellationToken cancellationToken);
    /// <summary>
    /// Takes the entry object rather than its id, and is asynchronous, unlike the checklist staging
    /// method.
    /// </summary>
    Task StageDeleteEntryAsync(RevisionChecklistTaskMessage entry, CancellationToken cancellationToken);
}
