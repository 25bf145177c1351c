using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// Fields supported by <see cref="ApplicationWorkflowQueueSort"/>. Queue sorting stays on the
/// already-bounded current page because workflow queues do not expose reliable cursor/keyset support
/// for these display-derived fields.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApplicationWorkflowQueueSortField
{
    /// <summary>
    /// The string enum converter serializes members by name, so renaming a member changes the wire
    /// value that clients send and receive.
    /// </summary>
    SubmittedAt,
    SubmissionNumber,

    /// <summary>
    /// Nearest relevant deadline across the submission's workflow tasks, including control project
    /// deadlines and revision checklist task deadlines.
    /// </summary>
    NextTaskDue,

    /// <summary>
    /// The application's current workflow stage office.
    /// </summary>
    Stage
}
