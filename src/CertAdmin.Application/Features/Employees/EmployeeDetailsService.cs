/*
 * Looks up one employee's details by id through the query. It wraps the outcome as a result: not
 * found when the query returns null, and success with the details otherwise.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Employees;

public sealed class EmployeeDetailsService(IEmployeeDetailsQuery detailsQuery)
{
    public async Task<Result<EmployeeDetailsDto>> GetEmployeeAsync(
        int id,
        CancellationToken cancellationToken = default)
    {
        var employee = await detailsQuery.GetEmployeeAsync(id, cancellationToken);

        return employee is null
            ? Result.NotFound<EmployeeDetailsDto>()
            : Result.Success(employee);
    }

}
