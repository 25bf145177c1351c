using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ProductApprovals;

/// <summary>
/// Which revision-portfolio approvals an employee may see and work on: all of them for Administrator and
/// SIC-medarbeider; otherwise those where the employee is head of research, revision officer or quality
/// assurer, or manages the control project.
/// </summary>
public sealed record RevisionPortfolioAccess(int EmployeeId, int? HeadOfResearchId, bool HasFullAccess, bool IsHeadOfResearch)
{
    public static RevisionPortfolioAccess For(CurrentEmployeeContext employee) => new(
        employee.EmployeeId,
        employee.HeadOfResearchId,
        employee.Roles.Any(role => role.Equals("Administrator", StringComparison.OrdinalIgnoreCase)
                                   || role.Equals("SIC-medarbeider", StringComparison.OrdinalIgnoreCase)),
        employee.Roles.Contains("Forskningsleder", StringComparer.OrdinalIgnoreCase));
}

/// <summary>The revision portfolio as the current employee sees it.</summary>
public sealed record RevisionPortfolioQueryScope(int EmployeeId, RevisionPortfolioAccess Access);

/// <summary>The resolved scope; null when no current employee was resolved.</summary>
public sealed record RevisionPortfolioScopeResolution(RevisionPortfolioQueryScope? Scope);

/// <summary>Whether an approval is in the caller's revision portfolio.</summary>
public sealed record RevisionPortfolioApprovalAccessResult(RevisionPortfolioApprovalAccessStatus Status);

/// <summary>
/// Resolves the signed-in user into a revision-portfolio scope.
/// </summary>
public static class RevisionPortfolioScopeFactory
{
    public static async Task<Result<RevisionPortfolioScopeResolution>> ResolveAsync(
        ICurrentEmployeeResolver currentEmployeeResolver,
        CancellationToken cancellationToken)
    {
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<RevisionPortfolioScopeResolution>.Failed(failed.Failure);
        }

        var employee = resolution.Value.Employee;
        return Result.Success(new RevisionPortfolioScopeResolution(employee is null
            ? null
            : new RevisionPortfolioQueryScope(employee.EmployeeId, RevisionPortfolioAccess.For(employee))));
    }
}
