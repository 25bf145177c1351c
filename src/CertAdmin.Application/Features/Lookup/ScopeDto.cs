/*
 * Scope returned by scope creation: id, name and approval-discipline id.
 */
namespace CertAdmin.Application.Features.Lookup;

public class ScopeDto
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public int ApprovalDisciplineId { get; set; }
}
