/*
 * Input shapes for creating a checklist together with its nested sections and tasks, checked by
 * DataAnnotations validation. A checklist owns a list of sections, and each section owns a list of
 * tasks.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.RevisionChecklists;

public class RevisionChecklistCreateDto
{
    [Required]
    public int ApprovalId { get; set; }
    
    [Required]
    public required string Title { get; set; }
    
    public string? CreatedBy { get; set; }
    public string? InternalNote { get; set; }
    public bool IsActive { get; set; }
    /// <summary>
    /// Defaults to an empty list, so a request without sections creates a checklist with none
    /// rather than a null list.
    /// </summary>
    public List<RevisionChecklistSectionCreateDto> Sections { get; set; } = [];
}

public class RevisionChecklistSectionCreateDto
{
    public int Id { get; set; }
    
    [Required]
    public int SectionNumber { get; set; }
    
    [Required]
    public required string Title { get; set; }
    
    public string? Description { get; set; }
    public string? ExternalTitle { get; set; }
    public string? ExternalDescription { get; set; }
    public bool IsInternal { get; set; }
    public bool IsFromTemplate { get; set; }
    public bool IsLocked { get; set; }
    public bool IsNotRelevant { get; set; }
    /// <summary>
    /// Defaults to empty, so a section can be created with no tasks.
    /// </summary>
    public List<RevisionChecklistTaskCreateDto> Tasks { get; set; } = [];
}

public class RevisionChecklistTaskCreateDto
{
    public int Id { get; set; }
    
    [Required]
    public required string Description { get; set; }
    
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
    public bool RequiresDocument { get; set; }
    public bool RequiresProjectLeaderApproval { get; set; }
    public bool RequiresQualityAssurerApproval { get; set; }
    public bool IsFromTemplate { get; set; }
    public bool IsLocked { get; set; }
    public bool IsNotRelevant { get; set; }
    /// <summary>
    /// Position of the task within its section, taken as given with no range check here.
    /// </summary>
    public int Order { get; set; }
}
