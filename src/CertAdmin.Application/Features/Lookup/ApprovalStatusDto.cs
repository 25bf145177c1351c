/*
 * Approval status lookup row: an integer id and a non-nullable name.
 */
namespace CertAdmin.Application.Features.Lookup;

public class ApprovalStatusDto
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
}
