/*
 * Approval type lookup row: Name is non-nullable, while both descriptions and Code may be null.
 */
namespace CertAdmin.Application.Features.Lookup;

public class ApprovalTypeDto
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public string? Description { get; set; }
    public string? DescriptionEnglish { get; set; }
    public string? Code { get; set; }
}
