using CertAdmin.Application.Features.Employees;

namespace CertAdmin.Application.Authentication;

/// <summary>
/// Provides consistent employee-role and former-employee extraction for
/// authorization and audit code.
/// </summary>
public static class AuthorizationEmployeeRoles
{
    /// <summary>
    /// Returns a normalized unique role list from an employee-context object or
    /// employee read model.
    /// </summary>
    public static List<string> GetRoleNames(object? employee)
    {
        // Only AuthorizationEmployee carries roles here. Null and any other type, EmployeeListDto
        // included, give an empty list.
        if (employee is not AuthorizationEmployee authorizationEmployee)
        {
            return [];
        }

        // Distinct keeps the first casing it sees, e.g. ["Admin", " ", "admin"] gives ["Admin"].
        return authorizationEmployee.Roles
            .Where(role => !string.IsNullOrWhiteSpace(role))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Indicates whether the employee object represents a former employee.
    /// </summary>
    public static bool IsFormerEmployee(object? employee)
    {
        // Null or an unrecognised type counts as a current employee.
        return employee switch
        {
            AuthorizationEmployee authorizationEmployee => authorizationEmployee.FormerEmployee,
            EmployeeListDto employeeListDto => employeeListDto.FormerEmployee,
            _ => false
        };
    }

    /// <summary>
    /// Converts an optional employee display object into the shared employee
    /// read model used by authorization-adjacent snapshots.
    /// </summary>
    public static bool TryGetEmployeeListDto(object? employee, out EmployeeListDto? dto)
    {
        // A DTO passes through as the same instance. An AuthorizationEmployee is converted.
        dto = employee switch
        {
            EmployeeListDto employeeListDto => employeeListDto,
            AuthorizationEmployee authorizationEmployee => authorizationEmployee.ToEmployeeListDto(),
            _ => null
        };

        return dto is not null;
    }
}
