/*
 * Decides whether the current user may grant a set of roles, in two variants: one throws
 * UnauthorizedAccessException and one returns a result. Both accept a null or empty role list
 * without resolving the current user. Otherwise the user must hold the Administrator or
 * SIC-medarbeider role name. Only an Administrator may include the role whose id equals
 * AdministratorRoleId from the role assignment query.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Employees;

public sealed class EmployeeRoleAssignmentPolicy
{
    private readonly ICurrentEmployeeResolver _currentEmployeeResolver;
    private readonly IEmployeeRoleAssignmentQuery _roleAssignmentQuery;

    public EmployeeRoleAssignmentPolicy(
        ICurrentEmployeeResolver currentEmployeeResolver,
        IEmployeeRoleAssignmentQuery roleAssignmentQuery)
    {
        _currentEmployeeResolver = currentEmployeeResolver;
        _roleAssignmentQuery = roleAssignmentQuery;
    }

    public async Task ValidateCanAssignRolesAsync(
        IReadOnlyCollection<EmployeeRoleDto>? rolesToAssign,
        CancellationToken cancellationToken = default)
    {
        if (rolesToAssign is null || rolesToAssign.Count == 0)
        {
            return;
        }

        var resolution = await _currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        // Any unsuccessful resolution is treated like a missing employee and ends in the same
        // exception.
        var currentUser = resolution is Result<CurrentEmployeeResolution>.Succeeded succeeded
            ? succeeded.Value.Employee
            : null;
        if (currentUser is null)
        {
            throw new UnauthorizedAccessException("Current user not found");
        }
        var roleIds = await _roleAssignmentQuery.GetRoleAssignmentRoleIdsAsync(cancellationToken);

        // Permission is read from role names on the user, while the Administrator grant check
        // compares role ids from the query.
        var isAdmin = currentUser.Roles.Contains("Administrator");
        var isSic = currentUser.Roles.Contains("SIC-medarbeider");

        if (!isAdmin && !isSic)
        {
            throw new UnauthorizedAccessException("Only Administrator and SICmedarbeider can grant roles");
        }

        // Only admins can grant the Administrator role
        if (rolesToAssign.Any(role => role.RoleId == roleIds.AdministratorRoleId) && !isAdmin)
        {
            throw new UnauthorizedAccessException("Only Administrator can grant Administrator role");
        }
    }

    public async Task<Result> ValidateCanAssignRolesResultAsync(
        IReadOnlyCollection<EmployeeRoleDto>? rolesToAssign,
        CancellationToken cancellationToken = default)
    {
        if (rolesToAssign is null || rolesToAssign.Count == 0)
        {
            return Result.Success();
        }

        var resolution = await _currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        // Unlike the throwing variant, a resolution failure is passed through with its original
        // failure instead of being turned into forbidden.
        if (resolution is Result<CurrentEmployeeResolution>.Failed resolutionFailure)
        {
            return new Result.Failed(resolutionFailure.Failure);
        }

        var currentUser = resolution.Value.Employee;
        if (currentUser is null)
        {
            return Result.Forbidden("Current user not found");
        }

        var roleIds = await _roleAssignmentQuery.GetRoleAssignmentRoleIdsAsync(cancellationToken);
        var isAdmin = currentUser.Roles.Contains("Administrator");
        var isSic = currentUser.Roles.Contains("SIC-medarbeider");

        if (!isAdmin && !isSic)
        {
            return Result.Forbidden("Only Administrator and SICmedarbeider can grant roles");
        }

        // Example: an SIC-medarbeider user asking for roles 3 and AdministratorRoleId gets
        // forbidden, while an Administrator asking for the same list passes.
        if (rolesToAssign.Any(role => role.RoleId == roleIds.AdministratorRoleId) && !isAdmin)
        {
            return Result.Forbidden("Only Administrator can grant Administrator role");
        }

        return Result.Success();
    }
}
