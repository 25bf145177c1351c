/*
 * Read model for an employee, with resolved group, company and head-of-research objects next to
 * their ids. Roles are included as a list.
 */
using CertAdmin.Application.Features.Companies;
using CertAdmin.Application.Features.ProductGroups;

namespace CertAdmin.Application.Features.Employees;

public class EmployeeDetailsDto
{
    public int Id { get; set; }
    public string? UserName { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public int? GroupId { get; set; }
    public GroupDto? Group { get; set; }
    public int? HeadOfResearchId { get; set; }
    /// <summary>
    /// Starts as null. The head of research is the same type, so the nesting can recurse.
    /// </summary>
    public EmployeeDetailsDto? HeadOfResearch { get; set; } = null!;
    public int? CompanyId { get; set; }
    public CompanyDto? Company { get; set; }
    /// <summary>
    /// Non-nullable, so it reads 0 when unset.
    /// </summary>
    public int EmployeeNumber { get; set; }
    public List<EmployeeRoleDto>? EmployeeRoles { get; set; }
    public bool? FormerEmployee { get; set; }
    public string? Phone { get; set; }
    public string? Mobile { get; set; }
    public string? Email { get; set; }
    public string? Comment { get; set; }
}
