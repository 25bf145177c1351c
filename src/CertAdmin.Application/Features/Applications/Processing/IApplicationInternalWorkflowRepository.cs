/*
 * Declares storage for the background workflow passes. It provides a cursor-based scan for
 * uninitialized submissions, an initializer for one submission at a time, a scan for reminders due
 * at a given time, and a staging call for each reminder.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.Applications.Processing;

public interface IApplicationInternalWorkflowRepository
{
    void ClearTracking();

    Task<IReadOnlyList<ApplicationSubmission>> FindUninitializedAsync(
        WorkflowReconciliationCursor after,
        int batchSize,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Initializes one submission by id at a timestamp the caller supplies, so a batch can share
    /// one time.
    /// </summary>
    Task<WorkflowInitializationResult> InitializeAsync(
        Guid submissionId,
        DateTime initializedAtUtc,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<WorkflowReminderCandidate>> FindDueRemindersAsync(
        DateTime nowUtc,
        int batchSize,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes a reminder key and returns a bool, so a caller learns whether the reminder was staged
    /// under that key.
    /// </summary>
    Task<bool> TryStageReminderAsync(
        WorkflowReminderCandidate candidate,
        string reminderKey,
        DateTime emittedAtUtc,
        CancellationToken cancellationToken = default);
}
