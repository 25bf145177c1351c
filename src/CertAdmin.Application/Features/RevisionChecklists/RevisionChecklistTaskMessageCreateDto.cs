using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Utility;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.RevisionChecklists;

/// <summary>
/// Result from requesting revision checklist reminders.
/// </summary>
/// <param name="ApprovalCount">Number of approvals that received a due-date email.</param>
/// <param name="TaskCount">Number of tasks included in the reminder emails.</param>
public sealed record RevisionChecklistReminderResult(int ApprovalCount, int TaskCount);

/// <summary>
/// Payload for adding a message to a revision checklist conversation.
/// </summary>
public class RevisionChecklistTaskMessageCreateDto
{
    /// <summary>
    /// True when the message should be internal and hidden from external approvers.
    /// </summary>
    public bool IsInternal { get; set; }

    /// <summary>
    /// Task id the message belongs to, or null for an approval-level message.
    /// </summary>
    public int? TaskId { get; set; }

    /// <summary>
    /// Message id this message replies to, if any.
    /// </summary>
    public int? ReplyToMessageId { get; set; }

    /// <summary>
    /// Message text.
    /// </summary>
    [Required]
    [MaxLength(2_000)]
    public string Text { get; set; } = "";
}

/// <summary>
/// Payload for updating one approval state on a revision checklist task.
/// </summary>
public sealed class RevisionChecklistTaskApprovalUpdateDto
{
    /// <summary>
    /// The checklist approval context being changed.
    /// </summary>
    [Required]
    [JsonRequired]
    [EnumDataType(typeof(RevisionChecklistTaskApprovalKind))]
    public RevisionChecklistTaskApprovalKind? ApprovalKind { get; set; }

    /// <summary>
    /// True when the selected approval should be marked approved.
    /// </summary>
    [Required]
    [JsonRequired]
    public bool? Approved { get; set; }
}

/// <summary>
/// Payload for updating stored task notes.
/// </summary>
public sealed class RevisionChecklistTaskNotesUpdateDto
{
    /// <summary>
    /// Project leader note saved with the task.
    /// </summary>
    [JsonRequired]
    [MaxLength(1_000)]
    public string? ProjectLeaderNote { get; set; }

    /// <summary>
    /// Internal quality note saved with the task.
    /// </summary>
    [JsonRequired]
    [MaxLength(1_000)]
    public string? InternalNote { get; set; }
}
