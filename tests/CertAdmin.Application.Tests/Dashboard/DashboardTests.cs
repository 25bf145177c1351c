/*
 * Checks how the dashboard home is assembled for each role, along with the revision list, recent
 * activity, expiring approvals, latest published approvals and the per-year report. Ports collects
 * substitutes and given instances, and every ports.Resolve builds a new container from them. Ports
 * added later in a test, and changes to the shared options object, are therefore seen by the
 * services resolved afterwards. A fake clock fixed at Now and employee 7 are the values the query
 * setups are matched against. Each test fixes the roles, sets up query rows relative to Now and
 * asserts on states, KPIs and the order and content of priorities.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Dashboard;
using CertAdmin.Application.Features.Reports;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;

namespace CertAdmin.Application.Tests.Dashboard;

public class DashboardTests
{
    /// <summary>
    /// Serves both as the fake clock's UTC time and as the argument the query setups expect, so the
    /// services must pass the clock's time through unchanged; GeneratedAtUtc is asserted equal to
    /// it.
    /// </summary>
    private static readonly DateTime Now = new(2026, 12, 10, 8, 0, 0);
    private readonly Ports ports = new();
    private readonly ICurrentEmployeeResolver resolver;
    private readonly IDashboardHomeQuery home;
    /// <summary>
    /// One instance is wrapped by Options.Create, so tests can change its limits after construction
    /// and before resolving.
    /// </summary>
    private readonly DashboardHomeOptions options = new();

    public DashboardTests()
    {
        resolver = ports.Add<ICurrentEmployeeResolver>();
        home = ports.Add<IDashboardHomeQuery>();
        // Not kept in a field; the person certification test gets the same singleton back through
        // ports.Resolve to set it up.
        ports.Add<IPersonCertificationDashboardHomeQuery>();
        ports.With(Options.Create(options)).With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(Now, TimeSpan.Zero)));
    }

    /// <summary>
    /// Returns the context so tests can match query calls that expect this employee instance.
    /// </summary>
    private CurrentEmployeeContext SignedIn(params string[] roles)
    {
        var employee = new CurrentEmployeeContext(7, roles, null);
        resolver.ResolveCurrentEmployeeResultAsync().Returns(Result.Success(new CurrentEmployeeResolution(employee)));
        return employee;
    }

    /// <summary>
    /// With hasChecklist false the checklist summary is null; otherwise the summary has 4 tasks, 1
    /// of them completed, and the given number overdue.
    /// </summary>
    private static ProjectLeaderRevisionRow PlRow(int id, DateTime? validTo, int overdueTasks = 0, bool hasChecklist = true) => new(
        new ProjectLeaderRevisionApprovalRow(id, "TG", $"TG-{id}", "Dør", "Acme", validTo, null, true, 7, "PL", null, null, null, null, hasChecklist),
        hasChecklist ? new RevisionChecklistSummaryRow { RevisionChecklistId = id, TotalTasks = 4, CompletedTasks = 1, OverdueTasks = overdueTasks } : null,
        [], [], Now);

    /// <summary>
    /// A null officerId leaves the revision without an officer, and waiting sets the renewal sent
    /// date to Now.
    /// </summary>
    private static HeadOfResearchRevisionRow HorRow(int id, int? officerId, DateTime? validTo, bool waiting = false) => new(
        new HeadOfResearchRevisionApprovalRow { Id = id, Number = $"TG-{id}", Name = "Vindu", ValidToDate = validTo, RevisionOfficerId = officerId, QualityAssurerId = 9, RenewalSentDate = waiting ? Now : null },
        null);

    [Fact]
    public async Task The_home_is_built_for_the_highest_role_and_says_when_there_is_none()
    {
        // With both roles the SIC role is chosen, as the EffectiveRole assertion below shows.
        SignedIn("Prosjektleder", "SIC-medarbeider");
        home.GetSicDashboardDataAsync(Now, default).Returns(new SicDashboardHomeData(1, 2, 3, 4, 5,
            [new DashboardPriorityApprovalRow { Id = 1, Number = "TG-1", Name = "Dør", ValidToDate = Now.AddDays(10) }],
            [new DashboardPriorityApplicationRow { Id = Guid.NewGuid(), ApplicantName = "Acme", SubmittedAt = Now.AddDays(-40) }]));
        var service = ports.Resolve<DashboardHomeCompositionService>();

        var sic = Assert.IsType<Result<DashboardHomeResponseDto>.Succeeded>(await service.GetDashboardHomeAsync()).Value;
        SignedIn("Ukjent");
        var none = Assert.IsType<Result<DashboardHomeResponseDto>.Succeeded>(await service.GetDashboardHomeAsync()).Value;

        Assert.Equal((DashboardHomeState.Ok, DashboardHomeEffectiveRole.SicMedarbeider, Now), (sic.State, sic.EffectiveRole!.Value, sic.GeneratedAtUtc));
        // The application submitted 40 days ago is listed before the approval that expires in 10
        // days, and both are rated high.
        Assert.Equal(["application-pending", "approval-expiry"], sic.Priorities.Select(p => p.Kind));
        Assert.Equal(["high", "high"], sic.Priorities.Select(p => p.Severity));
        Assert.Equal(DashboardDestinationKey.ApprovalsDetails, sic.Priorities[1].Destination!.Key);
        // A role with no dashboard still succeeds, but with NoDashboardRole and no effective role.
        Assert.Equal((DashboardHomeState.NoDashboardRole, (DashboardHomeEffectiveRole?)null), (none.State, none.EffectiveRole));
    }

    [Fact]
    public async Task The_administrator_sees_the_integrity_issues_up_to_the_limit()
    {
        // Administrator is chosen over the SIC role here.
        var employee = SignedIn("Administrator", "SIC-medarbeider");
        // Allows one integrity priority, so only one of the three issues below becomes a priority.
        options.IntegrityPriorityLimit = 1;
        home.GetAdministratorIntegrityIssueSummariesAsync(Now, default).Returns(
            [new("DuplicateNobbMasterRows", "Doble NOBB", "...", "high", 3), new("PersonMultipleWorkEmails", "Flere e-poster", "...", "medium", 2), new("Tom", "Ingen", "...", "low", 0)]);

        var response = ((Result<DashboardHomeResponseDto>.Succeeded)await ports.Resolve<DashboardHomeCompositionService>().GetDashboardHomeAsync()).Value;

        Assert.Equal(DashboardHomeEffectiveRole.Administrator, response.EffectiveRole);
        // The single KPI matches the sum of the issue counts, 3 + 2 + 0 = 5.
        Assert.Equal(5, response.Kpis.Single().Value);
        // The one priority kept is the first, high-severity issue, and its issue type goes into
        // the destination args.
        Assert.Equal("DuplicateNobbMasterRows", Assert.Single(response.Priorities).Destination!.Args!["issueType"]);
    }

    [Fact]
    public async Task The_project_leader_sees_revisions_needing_attention_and_assigned_applications()
    {
        var employee = SignedIn("Prosjektleder");
        // With this limit only one revision priority is expected next to the application.
        options.ProjectLeaderExpiryPriorityLimit = 1;
        // Row 1 is far from expiry with nothing overdue, row 2 has 2 overdue tasks, row 3 has
        // expired and has no checklist, and row 4 expires in 10 days with 1 overdue task.
        home.GetProjectLeaderDashboardDataAsync(Now, employee, default).Returns(new ProjectLeaderDashboardHomeData(
            [PlRow(1, Now.AddDays(200)), PlRow(2, Now.AddDays(200), overdueTasks: 2), PlRow(3, Now.AddDays(-1), hasChecklist: false), PlRow(4, Now.AddDays(10), overdueTasks: 1)],
            6, 7, 8, 9, [new DashboardPriorityApplicationRow { Id = Guid.NewGuid(), ApplicantName = "Acme", AssignedByName = "Forsker" }]));

        var response = ((Result<DashboardHomeResponseDto>.Succeeded)await ports.Resolve<DashboardHomeCompositionService>().GetDashboardHomeAsync()).Value;

        // The four counts pass into the KPIs in order.
        Assert.Equal([6, 7, 8, 9], response.Kpis.Select(k => k.Value));
        // The application's Guid is random, so the test reads it back from the id after the
        // 12-character "application-" prefix; the only revision priority comes from row 2.
        Assert.Equal(["revision-checklist-overdue-2", "application-" + response.Priorities[1].Id[12..]], response.Priorities.Select(p => p.Id));
        // The subtitle is built from AssignedByName.
        Assert.Equal("Tildelt av Forsker", response.Priorities[1].Subtitle);
    }

    [Fact]
    public async Task The_head_of_research_gets_a_summary_per_project_leader()
    {
        SignedIn("Forskningsleder");
        // The query is matched on employee 7, so the service passes the signed-in employee's
        // number.
        home.GetHeadOfResearchDashboardDataAsync(Now, 7, default).Returns(new HeadOfResearchDashboardHomeData(
            [new HeadOfResearchProjectLeaderRow { Id = 20, Name = "Kari" }],
            [HorRow(1, 20, Now.AddDays(-2)), HorRow(2, 20, Now.AddDays(60), waiting: true), HorRow(3, null, Now.AddDays(30)), HorRow(4, 20, Now.AddDays(400))],
            []));

        var response = ((Result<DashboardHomeResponseDto>.Succeeded)await ports.Resolve<DashboardHomeCompositionService>().GetDashboardHomeAsync()).Value;
        var kari = Assert.Single(response.ProjectLeaderSummaries);

        // Kari has three rows, but only the expired one and the one 60 days out are counted; row
        // 4, 400 days out, is not. Both counted rows are urgent, one is waiting for a reply and
        // none lacks a team.
        Assert.Equal((2, 2, 1, 0), (kari.PortfolioRows, kari.UrgentRevisions, kari.WaitingForReply, kari.MissingTeam));
        // Row 3 has no officer, so it is the one revision missing a team.
        Assert.Equal(1, response.Kpis.Single(k => k.Id == "missing-revision-team").Value);
        // Priorities are ordered expired, then missing team, then waiting for a response.
        Assert.Equal(["revision-expired", "revision-team-missing", "revision-waiting-response"], response.Priorities.Select(p => p.Kind));
    }

    [Fact]
    public async Task Person_certification_sees_active_certifications_and_new_applications()
    {
        SignedIn("Personsertifisering");
        home.CountActivePersonCertificationsAsync(default).Returns(120);
        // Fetches the substitute registered in the constructor, because the service reads new
        // applications from this query.
        ports.Resolve<IPersonCertificationDashboardHomeQuery>().GetNewPersonApplicationRowsAsync(default)
            .Returns([new DashboardPriorityApplicationRow { Id = Guid.NewGuid(), ApplicantName = "Per", SubmittedAt = Now.AddDays(-1) }]);

        var response = ((Result<DashboardHomeResponseDto>.Succeeded)await ports.Resolve<DashboardHomeCompositionService>().GetDashboardHomeAsync()).Value;

        Assert.Equal([120, 1], response.Kpis.Select(k => k.Value));
        // Submitted a day ago, this application is rated medium, unlike the one submitted 40 days
        // ago in the SIC test.
        Assert.Equal(("application-pending", "medium"), (response.Priorities.Single().Kind, response.Priorities.Single().Severity));
    }

    [Fact]
    public async Task The_revision_list_and_recent_activity_are_the_project_leaders()
    {
        var employee = SignedIn("Prosjektleder");
        // Added after construction; it still reaches the service because each Resolve rebuilds the
        // container from all ports.
        var activity = ports.Add<IProjectLeaderRecentActivityQuery>();
        var parameters = new ProjectLeaderRevisionListPageParams { Page = 2, PageSize = 10 };
        home.GetProjectLeaderRevisionPageAsync(Now, employee, parameters, default).Returns(new ProjectLeaderRevisionListPageData([PlRow(1, Now.AddDays(100))], [new("TG", 11)], 11));
        activity.GetRecentActivityAsync(employee, default).Returns([new ProjectLeaderRecentActivityRow()]);

        var page = Assert.IsType<Result<ProjectLeaderRevisionListPageDto>.Succeeded>(await ports.Resolve<ProjectLeaderRevisionListService>().GetRevisionPageAsync(parameters)).Value;

        // The page number and page size come from the request parameters, and the total and type
        // counts come from the query.
        Assert.Equal((1, 11, 2, 10, "TG"), (page.Items.Count, page.TotalCount, page.Page, page.PageSize, page.ApprovalTypeCounts.Single().ApprovalTypeCode));
        Assert.Single(Assert.IsType<Result<List<ProjectLeaderRecentActivityRow>>.Succeeded>(await ports.Resolve<ProjectLeaderRecentActivityService>().GetRecentActivityAsync()).Value);
    }

    [Fact]
    public async Task Expiring_and_latest_lists_are_scoped_to_a_project_leader_and_split_at_one_month()
    {
        var expiring = ports.Add<IDashboardExpiringApprovalQuery>();
        var latest = ports.Add<ILatestPublishedApprovalQuery>();
        SignedIn("Prosjektleder");
        // The query is matched on employee 7 and the clock's date with no time part; one item
        // falls 20 days out and the other 5 months out.
        expiring.GetDashboardExpiringApprovalRowsAsync(7, Now.Date).Returns(
            [new(1, ApprovalTypeId.Individual, "X", "1", "Dør", "Ola", Now.AddDays(20)), new(2, ApprovalTypeId.PD, "PD", "2", "Vindu", "Ola", Now.AddMonths(5))]);
        latest.GetLatestPublishedRevisions(50, 7, default).Returns([new LatestPublishedRevisionDto()]);

        var lists = await ports.Resolve<DashboardExpiringApprovalService>().GetDashboardExpiringApprovalsAsync();

        // Only the item 20 days out falls inside one month, while both fall inside nine months.
        Assert.Equal([1], lists.OneMonth.Select(i => i.ApprovalId));
        Assert.Equal([1, 2], lists.NineMonths.Select(i => i.ApprovalId));
        // The Individual type is shown as "TG" even though the row's own code is "X", while PD
        // keeps its code.
        Assert.Equal(["TG", "PD"], lists.NineMonths.Select(i => i.Type));
        Assert.Single(await ports.Resolve<LatestPublishedApprovalReadService>().GetLatestPublishedRevisionsAsync(50));
        SignedIn("SIC-medarbeider");
        await ports.Resolve<LatestPublishedApprovalReadService>().GetLatestPublishedNewIssuesAsync(50);
        // For a SIC employee the latest new issues are asked for with a null employee, unlike the
        // project leader's call scoped to 7.
        await latest.Received(1).GetLatestPublishedNewIssues(50, null, default);
    }

    [Fact]
    public async Task Valid_approvals_per_year_come_from_the_year_report()
    {
        var years = ports.Add<IApprovalYearReportQuery>();
        // The year and count pass through in the order the query takes them, after the token.
        years.GetAllValidApprovalsCountPerYear(default, 2026, 5).Returns(new AllValidApprovalsPerYearResponse { StartingYear = "2022" });

        Assert.Equal("2022", (await ports.Resolve<AllValidApprovalsPerYearService>().GetAllValidApprovalsPerYearAsync(2026, 5, default)).StartingYear);
    }
}
