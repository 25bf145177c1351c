/*
 * Returns the role ids for employee role assignment in a single call.
 */
namespace CertAdmin.Application.Features.Employees;

public interface IEmployeeRoleAssignmentQuery
{
    Task<EmployeeRoleAssignmentRoleIds> GetRoleAssignmentRoleIdsAsync(CancellationToken cancellationToken = default);
}
