namespace CertAdmin.Domain.Model;

public class FollowUp
{
    public int Id { get; set; }

    public int TypeId { get; set; }
}
