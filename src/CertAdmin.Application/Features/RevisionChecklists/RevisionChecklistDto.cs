/*
 * Read models for a checklist with its approval, sections, tasks and section-level messages. They
 * are plain property bags; the only computed member is HasFile.
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.RevisionChecklists;

public class RevisionChecklistDto
{
    public int Id { get; set; }
    public int ApprovalId { get; set; }
    /// <summary>
    /// Optional approval details that sit beside the always-present ApprovalId.
    /// </summary>
    public ApprovalDto? Approval { get; set; }
    public string? Title { get; set; }
    public DateTime CreatedDate { get; set; }
    public string? CreatedBy { get; set; }
    public string? InternalNote { get; set; }
    public bool IsActive { get; set; }
    public DateTime? CompletedAt { get; set; }
    public string? CompletedBy { get; set; }
    public List<RevisionChecklistSectionDto> Sections { get; set; } = [];
}

public class RevisionChecklistSectionDto
{
    public int Id { get; set; }
    public int RevisionChecklistId { get; set; }
    public int SectionNumber { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? ExternalTitle { get; set; }
    public string? ExternalDescription { get; set; }
    public bool IsInternal { get; set; }
    public bool IsFromTemplate { get; set; }
    public bool IsLocked { get; set; }
    public bool IsNotRelevant { get; set; }
    public List<RevisionChecklistTaskDto> Tasks { get; set; } = [];
    /// <summary>
    /// Messages hang off the section; a message can still refer to one task through TaskId.
    /// </summary>
    public List<RevisionChecklistTaskMessageDto> Messages { get; set; } = [];
}

public class RevisionChecklistTaskDto
{
    public int Id { get; set; }
    public int SectionId { get; set; }
    public string? Description { get; set; }
    public string? ExternalDescription { get; set; }
    public bool IsInternal { get; set; }
    public string? Owner { get; set; }
    public string? OwnerEmail { get; set; }
    public DateTime? OwnerDate { get; set; }
    public string? AssignedTo { get; set; }
    public DateTime? DueDate { get; set; }
    public DateTime? CompletedAt { get; set; }
    public string? InternalNote { get; set; }
    public string? ProjectLeaderNote { get; set; }
    public string? CustomerNote { get; set; }
    public bool ProjectLeaderApproved { get; set; }
    public bool QualityAssurerApproved { get; set; }
    /// <summary>
    /// Who approved each step and when, alongside the boolean approval flags; the create shape
    /// carries only the flags.
    /// </summary>
    public string? ProjectLeaderApprovedBy { get; set; }
    public DateTime? ProjectLeaderApprovedAt { get; set; }
    public string? QualityAssurerApprovedBy { get; set; }
    public DateTime? QualityAssurerApprovedAt { get; set; }
    public bool RequiresDocument { get; set; }
    public bool RequiresProjectLeaderApproval { get; set; }
    public bool RequiresQualityAssurerApproval { get; set; }
    public bool IsActive { get; set; }
    public bool IsFromTemplate { get; set; }
    public bool IsLocked { get; set; }
    public bool IsNotRelevant { get; set; }
    public int Order { get; set; }
}

public class RevisionChecklistTaskMessageDto
{
    public int Id { get; set; }
    /// <summary>
    /// Author and Text default to empty strings, so they are never null on a freshly built
    /// instance.
    /// </summary>
    public string Author { get; set; } = "";
    public string? AuthorEmail { get; set; }
    public DateTime CreatedAt { get; set; }
    public string Text { get; set; } = "";
    public bool IsInternal { get; set; }
    
    // File attachment
    public string? FileName { get; set; }
    public string? Description { get; set; }

    public string? FileType { get; set; }
    public DateTime? FileDate { get; set; }
    
    // Task association
    public int? TaskId { get; set; }
    /// <summary>
    /// Carries the linked task's description along with its id, and is null when TaskId is null.
    /// </summary>
    public string? TaskDescription { get; set; }
    
    // Reply functionality
    public int? ReplyToMessageId { get; set; }
    /// <summary>
    /// Author and text of the message being replied to, paired with ReplyToMessageId.
    /// </summary>
    public string? ReplyToMessageAuthor { get; set; }
    public string? ReplyToMessageText { get; set; }
    
    /// <summary>
    /// True for any non-empty FileName; a whitespace-only name such as " " still counts as a file.
    /// </summary>
    public bool HasFile => !string.IsNullOrEmpty(FileName);
}
