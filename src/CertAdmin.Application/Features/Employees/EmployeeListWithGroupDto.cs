/*
 * Describes an employee for list views, with a former-employee flag and a group name.
 */
namespace CertAdmin.Application.Features.Employees;

public class EmployeeListWithGroupDto
{
    public int Id { get; set; }

    public string Name { get; set; } = null!;

    public bool FormerEmployee { get; set; }

    public string Group { get; set; }
}
