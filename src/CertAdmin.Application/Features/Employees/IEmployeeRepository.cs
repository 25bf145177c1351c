/*
 * Employee writes. Create and update return a Result that wraps a profile mutation carrying the
 * details DTO. Deletion is split into a call that returns deletion facts and a try-delete that
 * returns a boolean.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Employees;

public interface IEmployeeRepository
{
    Task<Result<EmployeeProfileMutation<EmployeeDetailsDto>>> CreateEmployeeAsync(
        EmployeeCreateUpdateDto employeeDto,
        CancellationToken cancellationToken = default);

    Task<Result<EmployeeProfileMutation<EmployeeDetailsDto>>> UpdateEmployeeAsync(
        int id,
        EmployeeCreateUpdateDto employeeDto,
        CancellationToken cancellationToken = default);

    Task<EmployeeDeletionFacts> GetEmployeeDeletionFactsAsync(
        int id,
        CancellationToken cancellationToken = default);

    Task<bool> TryDeleteEmployeeAsync(int id, CancellationToken cancellationToken = default);
}
