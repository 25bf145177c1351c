/*
 * Immutable records that carry workflow reminder candidates, reminder run counts and
 * initialization outcomes. Being records, they compare by value and hold no behavior.
 */
using CertAdmin.Domain.Entities;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.Processing;

public sealed record WorkflowReminderCandidate(
    long TaskId,
    Guid ApplicationSubmissionId,
    int RecipientEmployeeId,
    string RecipientEmail,
    string RecipientName,
    ApplicationWorkflowTaskType TaskType,
    int TaskVersion,
    int AssignmentRevision,
    DateTime DueAt,
    int ReminderOccurrence,
    ApplicationWorkflowTaskState State);

public sealed record WorkflowReminderResult(
    int Evaluated,
    int Emitted,
    int Suppressed,
    int Stale);

/// <summary>
/// DiagnosticCode and DiagnosticMessage default to null, so a result can be built from the two
/// flags alone.
/// </summary>
public sealed record WorkflowInitializationResult(
    bool Initialized,
    bool Terminal,
    string? DiagnosticCode = null,
    string? DiagnosticMessage = null);
