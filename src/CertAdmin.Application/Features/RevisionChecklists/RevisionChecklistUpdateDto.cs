using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.RevisionChecklists;

/// <summary>
/// Update DTO for a revision checklist, carrying its sections and tasks.
/// </summary>
public class RevisionChecklistUpdateDto
{
    /// <summary>
    /// Used as both bounds of the Range attribute on IdentityContractVersion, so any other value
    /// fails validation. Raising it makes payloads that still send the old version fail validation.
    /// </summary>
    public const int CurrentIdentityContractVersion = 1;

    /// <summary>The checklist approval this payload belongs to.</summary>
    [Required]
    public int ApprovalId { get; set; }

    /// <summary>The current task identity contract. Only v1 is accepted.</summary>
    [Required]
    [Range(CurrentIdentityContractVersion, CurrentIdentityContractVersion)]
    public int IdentityContractVersion { get; set; }

    /// <summary>Title of the revision checklist.</summary>
    [Required]
    public string? Title { get; set; }

    /// <summary>Internal note for the revision checklist.</summary>
    public string? InternalNote { get; set; }

    /// <summary>Whether the revision checklist is active.</summary>
    public bool IsActive { get; set; }

    /// <summary>Checklist sections and tasks.</summary>
    public List<RevisionChecklistSectionCreateDto> Sections { get; set; } = new();
}
