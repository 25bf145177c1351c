using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

/// <summary>
/// A status change of an application submission: the new status, the rejection reason, the transferred
/// approval's note and the processed approval (each with whether it is to be written), and the workflow
/// version the change expects.
/// </summary>
public sealed record ApplicationStatusMutation(
    ApplicationStatus Status,
    string? RejectionReason,
    bool UpdateTransferredApprovalNote,
    string? TransferredApprovalNote,
    bool UpdateProcessedApproval,
    int? ProcessedApprovalId,
    int? ExpectedWorkflowVersion);

/// <summary>Thrown when an application's workflow refuses a change.</summary>
public sealed class ApplicationWorkflowException(string message) : Exception(message);
