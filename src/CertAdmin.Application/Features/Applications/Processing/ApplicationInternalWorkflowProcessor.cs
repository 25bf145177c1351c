namespace CertAdmin.Application.Features.Applications.Processing;

/// <summary>
/// Background work on the internal workflow: initializes the workflow of submissions that have none, batch by
/// batch in submission order, and stages the reminders of due tasks, each once per task version, assignment
/// revision and occurrence.
/// </summary>
public sealed class ApplicationInternalWorkflowProcessor(
    IApplicationInternalWorkflowRepository repository,
    TimeProvider timeProvider) : IApplicationInternalWorkflowProcessor
{
    public const int BatchSize = 100;

    public async Task<WorkflowReconciliationResult> ReconcileAsync(CancellationToken cancellationToken = default)
    {
        int scanned = 0, initialized = 0, alreadyInitialized = 0, terminal = 0, failed = 0;
        var diagnostics = new List<WorkflowProcessingDiagnostic>();
        var cursor = new WorkflowReconciliationCursor(null, null);
        while (true)
        {
            var batch = await repository.FindUninitializedAsync(cursor, BatchSize, cancellationToken);
            foreach (var submission in batch)
            {
                scanned++;
                try
                {
                    var result = await repository.InitializeAsync(submission.Id, timeProvider.GetUtcNow().UtcDateTime, cancellationToken);
                    if (result.DiagnosticCode is { } code)
                    {
                        diagnostics.Add(new WorkflowProcessingDiagnostic(submission.Id, code, result.DiagnosticMessage ?? code));
                    }

                    if (result.Initialized)
                    {
                        initialized++;
                    }
                    else if (result.Terminal)
                    {
                        terminal++;
                    }
                    else if (result.DiagnosticCode is null)
                    {
                        alreadyInitialized++;
                    }
                    else
                    {
                        failed++;
                    }
                }
                catch (Exception exception) when (exception is not OperationCanceledException)
                {
                    failed++;
                    diagnostics.Add(new WorkflowProcessingDiagnostic(submission.Id, "InitializationFailed", exception.Message));
                }
            }

            repository.ClearTracking();
            if (batch.Count < BatchSize)
            {
                return new WorkflowReconciliationResult(scanned, initialized, alreadyInitialized, terminal, failed, diagnostics);
            }

            cursor = new WorkflowReconciliationCursor(batch[^1].SubmittedAt, batch[^1].Id);
        }
    }

    /// <summary>
    /// A due task that is no longer open is stale; an open one is emitted when its reminder key is staged for
    /// the first time, and suppressed when that key was already staged.
    /// </summary>
    public async Task<WorkflowReminderResult> EmitRemindersAsync(CancellationToken cancellationToken = default)
    {
        var now = timeProvider.GetUtcNow().UtcDateTime;
        int emitted = 0, suppressed = 0, stale = 0;
        var candidates = await repository.FindDueRemindersAsync(now, BatchSize, cancellationToken);
        foreach (var candidate in candidates)
        {
            if (candidate.State != Domain.Utility.ApplicationWorkflowTaskState.Open)
            {
                stale++;
                continue;
            }

            var key = $"{candidate.TaskId}:{candidate.TaskVersion}:{candidate.AssignmentRevision}:{candidate.ReminderOccurrence}";
            if (await repository.TryStageReminderAsync(candidate, key, now, cancellationToken))
            {
                emitted++;
            }
            else
            {
                suppressed++;
            }
        }

        repository.ClearTracking();
        return new WorkflowReminderResult(candidates.Count, emitted, suppressed, stale);
    }
}
