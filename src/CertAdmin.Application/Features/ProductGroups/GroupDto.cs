namespace CertAdmin.Application.Features.ProductGroups;

/// <summary>
/// An employee group; the caller's queries fill it.
/// </summary>
public class GroupDto
{
    public int Id { get; set; }

    /// <summary>
    /// Defaults to empty, never null.
    /// </summary>
    public string Name { get; set; } = string.Empty;
}
