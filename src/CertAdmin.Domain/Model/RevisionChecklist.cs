namespace CertAdmin.Domain.Model;

public class RevisionChecklist
{
    public DateTime? CompletedAt { get; set; }
}
