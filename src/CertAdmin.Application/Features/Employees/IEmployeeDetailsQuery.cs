/*
 * Loads one employee's details by id. The cancellation token is optional.
 */
namespace CertAdmin.Application.Features.Employees;

public interface IEmployeeDetailsQuery
{
    Task<EmployeeDetailsDto> GetEmployeeAsync(int id, CancellationToken cancellationToken = default);
}
