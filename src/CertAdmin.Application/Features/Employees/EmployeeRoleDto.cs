/*
 * Links one employee id to one role id, as a role to assign.
 */
namespace CertAdmin.Application.Features.Employees;

public class EmployeeRoleDto
{
    public int EmployeeId { get; set; }
    public int RoleId { get; set; }
}
