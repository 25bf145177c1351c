/*
 * Turns the signed-in employee, as given by ICurrentEmployeeResolver, into the grid view template
 * rights the template features use. A failure from that resolver is passed on with its original
 * failure, no employee yields a success whose Employee is null, and otherwise the employee's role
 * names become three permission flags alongside the employee and head-of-research ids.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Utility;

namespace CertAdmin.Application.Features.GridViewTemplates;

internal static class GridViewTemplateCurrentEmployeeResolver
{
    internal static async Task<Result<GridViewTemplateCurrentEmployeeResolution>> ResolveAsync(
        ICurrentEmployeeResolver currentEmployeeResolver,
        CancellationToken cancellationToken)
    {
        var currentEmployeeResult = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(
            cancellationToken);
        if (currentEmployeeResult is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<GridViewTemplateCurrentEmployeeResolution>.Failed(failed.Failure);
        }

        var currentEmployee = currentEmployeeResult.Value.Employee;
        // A missing employee is not a failure, so callers get a success and must themselves check
        // Employee for null before using the rights.
        if (currentEmployee is null)
        {
            return Result.Success(new GridViewTemplateCurrentEmployeeResolution(null));
        }

        // Becomes CanShareGridViewTemplates: any role for which AuthorizationRole.GetRoleIndex
        // returns zero or more counts.
        var hasTemplateCollaborationRole = currentEmployee.Roles.Any(role => AuthorizationRole.GetRoleIndex(role) >= 0);
        var canShareWithResearchGroup = currentEmployee.Roles.Contains(
            "Forskningsleder",
            StringComparer.OrdinalIgnoreCase);
        // Role names match case-insensitively, so "administrator" also counts; either of the two
        // roles grants CanPublishGridViewTemplates.
        var canManagePublicTemplates = currentEmployee.Roles.Contains(
                                           "Administrator",
                                           StringComparer.OrdinalIgnoreCase)
                                       || currentEmployee.Roles.Contains(
                                           "SIC-medarbeider",
                                           StringComparer.OrdinalIgnoreCase);

        return Result.Success(new GridViewTemplateCurrentEmployeeResolution(new GridViewTemplateCurrentEmployee(
            currentEmployee.EmployeeId,
            currentEmployee.HeadOfResearchId,
            hasTemplateCollaborationRole,
            canShareWithResearchGroup,
            canManagePublicTemplates)));
    }
}

internal sealed record GridViewTemplateCurrentEmployeeResolution(
    GridViewTemplateCurrentEmployee? Employee);
