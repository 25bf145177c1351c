/*
 * Input to ScopeMutationService.CreateAsync; unlike ScopeDto, it carries no Id.
 */
namespace CertAdmin.Application.Features.Lookup;

public class ScopeCreateDto
{
    public string Name { get; set; } = null!;
    public int ApprovalDisciplineId { get; set; }
}
