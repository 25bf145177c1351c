using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.RevisionChecklists;

/// <summary>
/// Provides write and transactional read operations for revision checklist aggregates.
/// </summary>
public interface IRevisionChecklistMutationRepository
{
    /// <summary>
    /// Determines whether a checklist is already linked to an approval record.
    /// </summary>
    /// <param name="approvalId">Approval identifier to check.</param>
    /// <param name="cancellationToken">Cancellation token for the async operation.</param>
    /// <returns><see langword="true"/> when at least one checklist references the approval; otherwise, <see langword="false"/>.</returns>
    Task<bool> AnyChecklistForApprovalAsync(int approvalId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Stages a root revision checklist for persistence.
    /// </summary>
    /// <param name="checklistDto">Validated checklist creation payload.</param>
    /// <param name="createdDate">UTC creation timestamp.</param>
    /// <param name="isActive">Active flag to persist.</param>
    /// <param name="approvedBy">Resolved approver username from the current request identity.</param>
    /// <returns>The staged checklist aggregate root.</returns>
    RevisionChecklist StageCreateRevisionChecklist(RevisionChecklistCreateDto checklistDto, DateTime createdDate, bool isActive, string approvedBy);

    /// <summary>
    /// Loads the transactional checklist update context.
    /// </summary>
    /// <param name="id">Checklist identifier.</param>
    /// <param name="cancellationToken">Cancellation token for the async operation.</param>
    /// <returns>The checklist aggregate and its sections and tasks, or <see langword="null"/> when not found.</returns>
    Task<UpdateContext?> GetRevisionChecklistUpdateContextAsync(int id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Applies the checklist update payload to the tracked aggregate.
    /// </summary>
    /// <param name="context">Loaded update context.</param>
    /// <param name="checklistDto">Validated update payload.</param>
    /// <param name="approvedAt">Server-generated approval timestamp.</param>
    /// <param name="approvedBy">Resolved approver username from the current request identity.</param>
    void StageUpdateRevisionChecklist(UpdateContext context, RevisionChecklistUpdateDto checklistDto, DateTime approvedAt, string approvedBy);

    /// <summary>
    /// Loads the checklist and single task required for roll-up recalculation after a task update.
    /// </summary>
    /// <param name="taskId">Task identifier.</param>
    /// <param name="cancellationToken">Cancellation token for the async operation.</param>
    /// <returns>The parent checklist identifier and updated task entity, or <see langword="null"/> when not found.</returns>
    Task<TaskUpdateContext?> GetRevisionChecklistTaskUpdateContextAsync(int taskId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Recomputes checklist-level active state from all sections and tasks inside the current transaction.
    /// </summary>
    /// <param name="checklistId">Checklist identifier to evaluate.</param>
    /// <param name="cancellationToken">Cancellation token for the async operation.</param>
    Task StageActiveTaskRecalculationAsync(int checklistId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Transactional state captured before applying a checklist update request.
    /// </summary>
    /// <param name="Checklist">Tracked checklist root entity.</param>
    /// <param name="Sections">Tracked child sections.</param>
    /// <param name="Tasks">Tracked child tasks.</param>
    public sealed record UpdateContext(
        RevisionChecklist Checklist,
        IReadOnlyList<RevisionChecklistSection> Sections,
        IReadOnlyList<RevisionChecklistTask> Tasks);

    /// <summary>
    /// Context used after a task update to recalculate checklist-level active state.
    /// </summary>
    /// <param name="ChecklistId">Parent checklist identifier.</param>
    /// <param name="Task">Tracked task entity.</param>
    public sealed record TaskUpdateContext(int ChecklistId, RevisionChecklistTask Task);
}
