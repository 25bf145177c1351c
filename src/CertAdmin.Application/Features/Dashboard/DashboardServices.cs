/*
 * Serves the signed-in employee's dashboard data: the home dashboard, the project leader's paged
 * revision list and recent activity. Each method first resolves the current employee and passes a
 * resolver failure straight through as a failure of its own result type. The home service walks
 * roles in the order GetRolesByPriority gives and lets the first role with a matching, willing
 * builder build the response. It then stamps the state, effective role and generation time. The
 * list and activity services answer Unauthorized when no employee is found.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Reports;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Dashboard;

/// <summary>
/// The signed-in employee's dashboard home, built by the builder of the employee's highest dashboard role.
/// </summary>
public sealed class DashboardHomeCompositionService(
    ICurrentEmployeeResolver currentEmployeeResolver,
    AdministratorDashboardHomeRoleBuilder administrator,
    SicDashboardHomeRoleBuilder sic,
    ProjectLeaderDashboardHomeRoleBuilder projectLeader,
    HeadOfResearchDashboardHomeRoleBuilder headOfResearch,
    PersonCertificationDashboardHomeRoleBuilder personCertification,
    TimeProvider timeProvider)
{
    public async Task<Result<DashboardHomeResponseDto>> GetDashboardHomeAsync(CancellationToken cancellationToken = default)
    {
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        // A failed resolution is rewrapped with its failure kept, because a
        // Result<CurrentEmployeeResolution>.Failed cannot be returned as a
        // Result<DashboardHomeResponseDto>.
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<DashboardHomeResponseDto>.Failed(failed.Failure);
        }

        var employee = resolution.Value.Employee;
        var now = timeProvider.GetLocalNow().DateTime;
        // The context is created once, so whichever builder runs sees a single shared Now. It
        // stays null when there is no employee.
        var context = employee is null ? null : new DashboardHomeBuildContext(now, employee);
        foreach (var role in DashboardRoleResolver.GetRolesByPriority(employee))
        {
            // Wrapping each build in a delegate means only the builder chosen here runs. A role
            // string not listed, or a builder whose CanBuild refuses, yields null and the loop
            // moves on to the next role.
            Func<Task<DashboardHomeResponseDto>>? build = role switch
            {
                "Administrator" when administrator.CanBuild(employee!) => () => administrator.BuildAsync(context!, cancellationToken),
                "SIC-medarbeider" when sic.CanBuild(employee!) => () => sic.BuildAsync(context!, cancellationToken),
                "Prosjektleder" when projectLeader.CanBuild(employee!) => () => projectLeader.BuildAsync(context!, cancellationToken),
                "Forskningsleder" when headOfResearch.CanBuild(employee!) => () => headOfResearch.BuildAsync(context!, cancellationToken),
                "Personsertifisering" when personCertification.CanBuild(employee!) => () => personCertification.BuildAsync(context!, cancellationToken),
                _ => null
            };
            if (build is null)
            {
                continue;
            }

            // The first builder found ends the loop, so roles later in the sequence are never
            // tried.
            var response = await build();
            response.State = DashboardHomeState.Ok;
            // The discard arm is reached only for Personsertifisering, since build is non-null for
            // the five listed roles alone.
            response.EffectiveRole = role switch
            {
                "Administrator" => DashboardHomeEffectiveRole.Administrator,
                "SIC-medarbeider" => DashboardHomeEffectiveRole.SicMedarbeider,
                "Prosjektleder" => DashboardHomeEffectiveRole.Prosjektleder,
                "Forskningsleder" => DashboardHomeEffectiveRole.Forskningsleder,
                _ => DashboardHomeEffectiveRole.Personsertifisering
            };
            // Generation time comes from the UTC clock, while builders receive the local Now.
            response.GeneratedAtUtc = timeProvider.GetUtcNow().UtcDateTime;
            return Result.Success(response);
        }

        // Having no usable role is still a success, marked NoDashboardRole and given only a state
        // and a generation time.
        return Result.Success(new DashboardHomeResponseDto
        {
            State = DashboardHomeState.NoDashboardRole,
            GeneratedAtUtc = timeProvider.GetUtcNow().UtcDateTime
        });
    }
}

/// <summary>The project leader's revision list, page by page.</summary>
public sealed class ProjectLeaderRevisionListService(
    IDashboardHomeQuery dataAccess,
    ICurrentEmployeeResolver currentEmployeeResolver,
    IOptions<DashboardHomeOptions> options,
    TimeProvider timeProvider)
{
    public async Task<Result<ProjectLeaderRevisionListPageDto>> GetRevisionPageAsync(
        ProjectLeaderRevisionListPageParams parameters, CancellationToken cancellationToken = default)
    {
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<ProjectLeaderRevisionListPageDto>.Failed(failed.Failure);
        }

        // Unlike the home dashboard, a missing employee here is reported as Unauthorized rather
        // than as a successful response.
        if (resolution.Value.Employee is not { } employee)
        {
            return Result.Unauthorized<ProjectLeaderRevisionListPageDto>("Innlogget bruker finnes ikke som aktiv ansatt.");
        }

        // The same local Now feeds both the page query and each row item, so both see the same
        // moment.
        var now = timeProvider.GetLocalNow().DateTime;
        var data = await dataAccess.GetProjectLeaderRevisionPageAsync(now, employee, parameters, cancellationToken);
        // Page and PageSize are echoed from the request, while TotalCount comes from the query.
        return Result.Success(new ProjectLeaderRevisionListPageDto
        {
            Items = data.Rows.Select(row => ProjectLeaderRevisionItemFactory.CreateRevisionListItem(
                row, now, options.Value.HighSeverityWindowDays, !row.HasAnyChecklist)).ToList(),
            ApprovalTypeCounts = data.ApprovalTypeCounts
                .Select(count => new ProjectLeaderRevisionApprovalTypeCountDto { ApprovalTypeCode = count.ApprovalTypeCode, Count = count.Count })
                .ToList(),
            TotalCount = data.TotalCount,
            Page = parameters.Page,
            PageSize = parameters.PageSize
        });
    }
}

/// <summary>The recent activity on the project leader's approvals.</summary>
public sealed class ProjectLeaderRecentActivityService(
    IProjectLeaderRecentActivityQuery query,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<Result<List<ProjectLeaderRecentActivityRow>>> GetRecentActivityAsync(CancellationToken cancellationToken = default)
    {
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<List<ProjectLeaderRecentActivityRow>>.Failed(failed.Failure);
        }

        // This follows the same resolution rule as the revision list: a resolver failure passes
        // through, and a missing employee gives Unauthorized.
        return resolution.Value.Employee is { } employee
            ? Result.Success(await query.GetRecentActivityAsync(employee, cancellationToken))
            : Result.Unauthorized<List<ProjectLeaderRecentActivityRow>>("Innlogget bruker finnes ikke som aktiv ansatt.");
    }
}
