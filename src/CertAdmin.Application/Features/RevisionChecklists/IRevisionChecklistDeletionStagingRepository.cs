/*
 * GetRevisionChecklistDeletionContextAsync returns a nullable tuple of the checklist, three
 * activity and history flags, and its storage keys. StageDeleteRevisionChecklist takes the
 * checklist object and is synchronous.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistDeletionStagingRepository
{
    Task<(RevisionChecklist Checklist, bool HasActivity, bool HasTaskHistory, bool HasResponsibilityHistory, IReadOnlyList<string> StorageKeys)?> GetRevisionChecklistDeletionContextAsync(
        int id,
        CancellationToken cancellationToken = default);

    void StageDeleteRevisionChecklist(RevisionChecklist checklist);
}
