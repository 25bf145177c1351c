/*
 * Read contract for entries within a checklist section, covering the full list, a single entry, an
 * entry's file metadata and the section's attachment storage context; single results are nullable.
 */
namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistEntryQuery
{
    /// <summary>
    /// Unlike the other methods here, this one gives cancellationToken no default.
    /// </summary>
    Task<RevisionChecklistAttachmentStorageContext?> GetRevisionChecklistAttachmentStorageContextAsync(int sectionId, CancellationToken cancellationToken);
    Task<List<RevisionChecklistTaskMessageDto>> GetEntriesAsync(int sectionId, CancellationToken cancellationToken = default);
    Task<RevisionChecklistTaskMessageDto?> GetEntryAsync(int sectionId, int entryId, CancellationToken cancellationToken = default);
    Task<RevisionChecklistEntryFileStorageMetadata?> GetEntryFileMetadataAsync(int sectionId, int entryId, CancellationToken cancellationToken = default);
}
