/*
 * A checklist task in a section, with a description, an optional due date and an active flag, plus
 * two separate sign-offs, one for the project leader and one for the quality assurer. Each
 * sign-off is kept as a flag, a signer name and a time, all with plain setters, so callers set the
 * three together.
 */
namespace CertAdmin.Domain.Model;

public class RevisionChecklistTask
{
    public int Id { get; set; }

    public RevisionChecklistSection Section { get; set; } = null!;

    public string Description { get; set; } = string.Empty;

    public DateTime? DueDate { get; set; }

    public bool IsActive { get; set; }

    public bool ProjectLeaderApproved { get; set; }

    public string? ProjectLeaderApprovedBy { get; set; }

    public DateTime? ProjectLeaderApprovedAt { get; set; }

    public bool QualityAssurerApproved { get; set; }

    public string? QualityAssurerApprovedBy { get; set; }

    public DateTime? QualityAssurerApprovedAt { get; set; }

    public string? ProjectLeaderNote { get; set; }

    public string? InternalNote { get; set; }
}
