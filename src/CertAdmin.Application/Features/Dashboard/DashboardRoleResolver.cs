/*
 * Lists the employee's roles in priority order by walking AuthorizationRole.OrderedRoles from last
 * to first, so later entries rank higher. Roles match case-insensitively, and roles absent from
 * OrderedRoles are dropped.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Utility;
using System.Linq;

namespace CertAdmin.Application.Features.Dashboard;

internal static class DashboardRoleResolver
{
    public static IEnumerable<string> GetRolesByPriority(CurrentEmployeeContext? userContext)
    {
        // A null context or empty role list yields nothing, so GetHighestRole returns null.
        if (userContext?.Roles.Count is not > 0)
        {
            yield break;
        }

        var roleSet = userContext.Roles.ToHashSet(StringComparer.OrdinalIgnoreCase);
        for (var roleIndex = AuthorizationRole.OrderedRoles.Count - 1; roleIndex >= 0; roleIndex--)
        {
            var role = AuthorizationRole.OrderedRoles[roleIndex];
            if (roleSet.Contains(role))
            {
                yield return role;
            }
        }
    }

    public static string? GetHighestRole(CurrentEmployeeContext? userContext)
    {
        return GetRolesByPriority(userContext)
            .FirstOrDefault();
    }
}
