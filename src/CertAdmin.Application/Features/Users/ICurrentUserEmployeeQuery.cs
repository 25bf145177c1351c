/*
 * Looks up an employee by id and returns a nullable EmployeeListDto.
 */
using CertAdmin.Application.Features.Employees;

namespace CertAdmin.Application.Features.Users;

public interface ICurrentUserEmployeeQuery
{
    Task<EmployeeListDto?> GetActiveEmployeeByIdAsync(
        int employeeId,
        CancellationToken cancellationToken = default);
}
