/*
 * Turns the signed-in employee into a dashboard read scope: denied, unrestricted, or limited to
 * one project leader's employee id. ResolveAsync resolves the current employee, passes a resolver
 * failure on with the same Failure, picks one effective role and maps that role's name to a scope.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Utility;

namespace CertAdmin.Application.Features.Reports;

internal readonly record struct DashboardReportScope(bool CanRead, int? ProjectLeaderEmployeeId)
{
    public static DashboardReportScope Denied { get; } = new(false, null);

    public static DashboardReportScope Unrestricted { get; } = new(true, null);

    public static DashboardReportScope ForProjectLeader(int employeeId) => new(true, employeeId);
}

internal static class DashboardReportScopeResolver
{
    public static async Task<Result<DashboardReportScope>> ResolveAsync(
        ICurrentEmployeeResolver currentEmployeeResolver,
        CancellationToken cancellationToken)
    {
        var currentEmployeeResult = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (currentEmployeeResult is Result<CurrentEmployeeResolution>.Failed failedEmployee)
        {
            return new Result<DashboardReportScope>.Failed(failedEmployee.Failure);
        }

        var employee = currentEmployeeResult.Value.Employee;
        var effectiveRole = ResolveEffectiveDashboardRole(employee);

        // The match is exact and case-sensitive, so a null role or any name not listed here gives
        // Denied.
        var scope = effectiveRole switch
        {
            "Prosjektleder" => DashboardReportScope.ForProjectLeader(employee.EmployeeId),
            "Administrator"
                or "SIC-medarbeider"
                or "Forskningsleder"
                or "Personsertifisering" => DashboardReportScope.Unrestricted,
            _ => DashboardReportScope.Denied
        };

        return Result.Success(scope);
    }

    private static string? ResolveEffectiveDashboardRole(CurrentEmployeeContext? userContext)
    {
        // A missing context or an empty role list yields null, which the switch turns into Denied.
        if (userContext?.Roles.Count is not > 0)
        {
            return null;
        }

        // The set ignores case, but the name returned comes from OrderedRoles, so the switch sees
        // that list's spelling.
        var roleNames = userContext.Roles.ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Walks OrderedRoles from last to first and returns the first role the employee holds, so
        // when several match, the one later in the list wins: with a list of A then B, an employee
        // holding both gets B.
        for (var i = AuthorizationRole.OrderedRoles.Count - 1; i >= 0; i--)
        {
            var roleName = AuthorizationRole.OrderedRoles[i];
            if (roleNames.Contains(roleName))
            {
                return roleName;
            }
        }

        return null;
    }
}
