/*
 * Input shape for creating or updating an employee. Every member is nullable, so callers can leave
 * any field unset.
 */
using CertAdmin.Application.Features.ProductGroups;

namespace CertAdmin.Application.Features.Employees;

public class EmployeeCreateUpdateDto
{
    public string? UserName { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public int? GroupId { get; set; }
    public int? HeadOfResearchId { get; set; }
    /// <summary>
    /// Nested head-of-research details sit beside the plain id.
    /// </summary>
    public EmployeeDetailsDto? HeadOfResearch { get; set; }
    public int? CompanyId { get; set; }
    public List<EmployeeRoleDto>? EmployeeRoles { get; set; }
    public bool? FormerEmployee { get; set; }
    public string? Phone { get; set; }
    public string? Mobile { get; set; }
    public string? Email { get; set; }
    public string? Comment { get; set; }
}
