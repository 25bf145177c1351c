/*
 * Plain data records for a reconciliation pass: a nullable time-and-id position, counts per
 * outcome with diagnostics, and a code-and-message diagnostic tied to an optional submission.
 */
namespace CertAdmin.Application.Features.Applications.Processing;

public sealed record WorkflowReconciliationCursor(DateTime? SubmittedAt, Guid? SubmissionId);

public sealed record WorkflowReconciliationResult(
    int Scanned,
    int Initialized,
    int AlreadyInitialized,
    int Terminal,
    int Failed,
    IReadOnlyList<WorkflowProcessingDiagnostic> Diagnostics);

public sealed record WorkflowProcessingDiagnostic(
    Guid? SubmissionId, string Code, string Message);
