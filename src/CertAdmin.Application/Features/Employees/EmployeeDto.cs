namespace CertAdmin.Application.Features.Employees;

/// <summary>
/// An employee as a project's manager. The caller's queries fill it; this layer reads no member.
/// </summary>
public class EmployeeDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}
