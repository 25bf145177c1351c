/*
 * Loads revision checklist entities for state changes. The two activation calls each return a
 * nullable tuple holding a list of checklists or tasks and a single Target. Tasks and sections can
 * also be loaded singly, with nullable results.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistStateRepository
{
    Task<(IReadOnlyList<RevisionChecklist> Checklists, RevisionChecklist Target)?> GetChecklistActivationContextAsync(
        int checklistId,
        CancellationToken cancellationToken = default);

    Task<(IReadOnlyList<RevisionChecklistTask> Tasks, RevisionChecklistTask Target)?> GetTaskActivationContextAsync(
        int taskId,
        CancellationToken cancellationToken = default);

    Task<RevisionChecklistTask?> GetTaskForUpdateAsync(
        int taskId,
        CancellationToken cancellationToken = default);

    Task<RevisionChecklistSection?> GetSectionForUpdateAsync(
        int sectionId,
        CancellationToken cancellationToken = default);
}
