/*
 * Declares two parameterless background passes, reconcile and emit reminders, each returning its
 * own result type.
 */
namespace CertAdmin.Application.Features.Applications.Processing;

public interface IApplicationInternalWorkflowProcessor
{
    Task<WorkflowReconciliationResult> ReconcileAsync(
        CancellationToken cancellationToken = default);

    Task<WorkflowReminderResult> EmitRemindersAsync(
        CancellationToken cancellationToken = default);
}
