/*
 * A revision checklist tied to an approval by its id, with an active flag and an optional
 * completion time.
 */
namespace CertAdmin.Domain.Model;

public class RevisionChecklist
{
    public int Id { get; set; }

    public int ApprovalId { get; set; }

    public bool IsActive { get; set; }

    public DateTime? CompletedAt { get; set; }
}
