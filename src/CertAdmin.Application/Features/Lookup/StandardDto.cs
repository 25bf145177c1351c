namespace CertAdmin.Application.Features.Lookup;

/// <summary>
/// The standard of a person approval; the caller's queries fill it.
/// </summary>
public class StandardDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public int ApprovalDisciplineId { get; set; }
}
