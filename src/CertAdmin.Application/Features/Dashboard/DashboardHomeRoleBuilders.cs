/*
 * Builds the dashboard content for four employee roles from query data and the limits in
 * DashboardHomeOptions. Each builder takes a DashboardHomeBuildContext, fetches its data and turns
 * counts into KPI tiles. It then picks a capped, ordered list of priority items that link onward
 * through DashboardHomeComposition destinations. Which builder runs is left to the caller, since
 * every CanBuild here returns true. The project leader and head of research builders cut Now to
 * the day before counting their windows.
 */
using System.Globalization;
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Features.Reports;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Dashboard;

/// <summary>The administrator's dashboard: the data integrity issues.</summary>
public sealed class AdministratorDashboardHomeRoleBuilder(IDashboardHomeQuery dataAccess, IOptions<DashboardHomeOptions> options)
{
    public bool CanBuild(CurrentEmployeeContext userContext) => true;

    public async Task<DashboardHomeResponseDto> BuildAsync(DashboardHomeBuildContext context, CancellationToken cancellationToken)
    {
        // Issue types with a zero count are dropped first, so they give neither a priority item
        // nor anything to the KPI.
        var issues = (await dataAccess.GetAdministratorIntegrityIssueSummariesAsync(context.Now, cancellationToken))
            .Where(issue => issue.Count > 0)
            .ToList();
        // The KPI total sums every remaining issue, while only the first IntegrityPriorityLimit
        // issues become priority items. Counts 3, 0 and 5 with a limit of 1 give a KPI of 8 and
        // one item titled with count 3.
        return new DashboardHomeResponseDto
        {
            Kpis = [DashboardHomeComposition.Kpi("integrity-issues", "Dataavvik", issues.Sum(issue => issue.Count), DashboardDestinationKey.AdminDiagnosticsIntegrity)],
            Priorities = issues
                .Take(options.Value.IntegrityPriorityLimit)
                .Select(issue => new DashboardHomePriorityItemDto
                {
                    Id = $"integrity-{issue.IssueType}",
                    Kind = "integrity-issue",
                    Title = $"{issue.DisplayName} ({issue.Count})",
                    Subtitle = issue.Description,
                    Severity = issue.Severity,
                    Destination = DashboardHomeComposition.Destination(
                        DashboardDestinationKey.AdminDiagnosticsIntegrityIssue,
                        DashboardHomeComposition.Args(("issueType", issue.IssueType)))
                })
                .ToList()
        };
    }
}

/// <summary>The project leader's dashboard: the revisions that need attention and the assigned applications.</summary>
public sealed class ProjectLeaderDashboardHomeRoleBuilder(IDashboardHomeQuery dataAccess, IOptions<DashboardHomeOptions> options)
{
    public bool CanBuild(CurrentEmployeeContext userContext) => true;

    public async Task<DashboardHomeResponseDto> BuildAsync(DashboardHomeBuildContext context, CancellationToken cancellationToken)
    {
        var settings = options.Value;
        var data = await dataAccess.GetProjectLeaderDashboardDataAsync(context.Now, context.Employee, cancellationToken);
        // Cutting Now to the date makes the window run from midnight: a 7-day setting passes today
        // and today plus 7 days as the bounds to RequiresImmediateAttention.
        var today = context.Now.Date;
        // Revisions are capped by ProjectLeaderExpiryPriorityLimit before the final cap. The last
        // factory argument is true when the row has no checklist.
        var revisions = data.RelevantRevisionRows
            .Where(row => row.RequiresImmediateAttention(today, today.AddDays(settings.HighSeverityWindowDays)))
            .Take(settings.ProjectLeaderExpiryPriorityLimit)
            .Select(row => ProjectLeaderRevisionItemFactory.CreateRevisionListItem(row, context.Now, settings.HighSeverityWindowDays, !row.HasAnyChecklist));
        var applications = data.ApplicationRows
            .Take(settings.ProjectLeaderFollowUpPriorityLimit)
            .Select(DashboardHomeComposition.AssignedApplication);
        // Revisions come before applications, and PriorityListMaxItems caps the joined list, so
        // applications fill only the slots revisions leave. With 5 revisions, 5 applications and a
        // maximum of 8, the list holds all 5 revisions and the first 3 applications. The deferred
        // queries above run at this ToList.
        return new DashboardHomeResponseDto
        {
            Kpis =
            [
                DashboardHomeComposition.Kpi("control-project-approvals", "Godkjenninger i kontrollprosjekter", data.ControlProjectApprovalCount, DashboardDestinationKey.ProjectsList),
                DashboardHomeComposition.Kpi("preparation-approvals", "Godkjenninger under forberedelse", data.PreparationApprovalCount, DashboardDestinationKey.ApprovalsList),
                DashboardHomeComposition.Kpi("waiting-renewal-response", "Venter svar om fornyelse", data.WaitingRenewalResponseCount, DashboardDestinationKey.RevisionPortfolio),
                DashboardHomeComposition.Kpi("surveillance-follow-ups", "Oppfølginger i overvåkning", data.SurveillanceFollowUpCount, DashboardDestinationKey.FollowUpsList),
            ],
            Priorities = revisions.Concat(applications).Take(settings.PriorityListMaxItems).ToList()
        };
    }
}

/// <summary>
/// The head of research's dashboard: the revisions of the group's project leaders that need attention, one
/// summary per project leader, and the applications assigned to the head of research.
/// </summary>
public sealed class HeadOfResearchDashboardHomeRoleBuilder(IDashboardHomeQuery dataAccess, IOptions<DashboardHomeOptions> options)
{
    public bool CanBuild(CurrentEmployeeContext userContext) => true;

    public async Task<DashboardHomeResponseDto> BuildAsync(DashboardHomeBuildContext context, CancellationToken cancellationToken)
    {
        var settings = options.Value;
        var data = await dataAccess.GetHeadOfResearchDashboardDataAsync(context.Now, context.Employee.EmployeeId, cancellationToken);
        var today = context.Now.Date;
        // Both bounds start from midnight today and use separate settings for the high-severity
        // and portfolio windows.
        var highSeverityDate = today.AddDays(settings.HighSeverityWindowDays);
        var followUpWindowEnd = today.AddDays(settings.PortfolioExpiringWindowDays);
        // The urgent rows are materialized because they are read twice below: once for rows not
        // waiting for a reply and once for rows waiting.
        var urgent = data.RevisionRows.Where(row => row.RequiresImmediateAttention(today, highSeverityDate, followUpWindowEnd)).ToList();
        // Non-waiting and waiting rows each get their own cap, and the non-waiting ones come
        // first. With limits 3 and 2 and four rows of each kind, the result is three non-waiting
        // rows followed by two waiting ones.
        var revisions = urgent.Where(row => !row.IsWaitingForReply).Take(settings.HeadOfResearchExpiryPriorityLimit)
            .Concat(urgent.Where(row => row.IsWaitingForReply).Take(settings.HeadOfResearchRenewalPriorityLimit))
            .Select(row => CreateRevisionItem(row, today, highSeverityDate, followUpWindowEnd));
        // The KPIs count over all revision rows, not just the urgent ones. The priorities put
        // revisions before assigned applications under PriorityListMaxItems.
        return new DashboardHomeResponseDto
        {
            Kpis =
            [
                DashboardHomeComposition.Kpi("missing-revision-team", "Mangler revisjonsteam", data.RevisionRows.Count(row => row.IsMissingTeam(today, followUpWindowEnd)), DashboardDestinationKey.RevisionPortfolio),
                DashboardHomeComposition.Kpi("overdue-checklist-tasks", "Forsinkede sjekklisteoppgaver", data.RevisionRows.Sum(row => row.OverdueChecklistTasksForAttention), DashboardDestinationKey.RevisionPortfolio),
                DashboardHomeComposition.Kpi("application-assigned", "Søknader til behandling", data.ApplicationRows.Count, DashboardDestinationKey.ApplicationsList),
            ],
            Priorities = revisions.Concat(data.ApplicationRows.Select(DashboardHomeComposition.AssignedApplication)).Take(settings.PriorityListMaxItems).ToList(),
            ProjectLeaderSummaries = data.ProjectLeaders.Select(leader =>
            {
                // Each leader's rows are picked by RevisionOfficerId, so a row whose officer is
                // not in ProjectLeaders appears in no summary. The full row list is scanned once
                // per leader.
                var rows = data.RevisionRows.Where(row => row.RevisionOfficerId == leader.Id).ToList();
                return new DashboardHomeProjectLeaderSummaryDto
                {
                    ProjectLeaderId = leader.Id,
                    ProjectLeaderName = leader.Name,
                    PortfolioRows = rows.Count(row => row.IsRelevant(today, followUpWindowEnd)),
                    UrgentRevisions = rows.Count(row => row.RequiresImmediateAttention(today, highSeverityDate, followUpWindowEnd)),
                    ActiveRevisions = rows.Count(row => row.IsActiveRevisionWork),
                    WaitingForReply = rows.Count(row => row.IsWaitingForReply),
                    MissingTeam = rows.Count(row => row.IsMissingTeam(today, followUpWindowEnd)),
                    OpenChecklistTasks = rows.Sum(row => row.OpenChecklistTasksForAttention),
                    OverdueChecklistTasks = rows.Sum(row => row.OverdueChecklistTasksForAttention),
                    Destination = DashboardHomeComposition.Destination(DashboardDestinationKey.RevisionPortfolio)
                };
            }).ToList()
        };
    }

    private static DashboardHomePriorityItemDto CreateRevisionItem(HeadOfResearchRevisionRow row, DateTime today, DateTime highSeverityDate, DateTime followUpWindowEnd)
    {
        // The arms are tried in order and the first match wins. A row that is expired and has 2
        // overdue checklist tasks is labelled as overdue checklist, and only a row matching none
        // of the first four arms gets the incomplete checklist label.
        var (kind, subtitle) = row switch
        {
            { OverdueChecklistTasksForAttention: > 0 } => ("revision-checklist-overdue", "Forsinkede sjekklisteoppgaver"),
            _ when row.IsExpired(today) => ("revision-expired", "Utløpt"),
            _ when row.IsMissingTeam(today, followUpWindowEnd) => ("revision-team-missing", "Mangler revisjonsteam"),
            { IsWaitingForReply: true } => ("revision-waiting-response", "Venter svar fra innehaver"),
            _ => ("revision-checklist-incomplete", "Sjekkliste pågår")
        };
        // Severity is high when the row is expired, has overdue checklist tasks or is valid only
        // up to highSeverityDate; anything else is medium. The id joins kind and approval id.
        return new DashboardHomePriorityItemDto
        {
            Id = $"{kind}-{row.Id}",
            Kind = kind,
            Title = row.Title,
            Subtitle = subtitle,
            ApprovalId = row.Id,
            HolderName = row.HolderName,
            ProjectLeaderId = row.RevisionOfficerId,
            ProjectLeaderName = row.RevisionOfficerName,
            QualityAssurerId = row.QualityAssurerId,
            QualityAssurerName = row.QualityAssurerName,
            ApprovalTypeCode = row.ApprovalTypeCode,
            DueDate = row.ValidToDate,
            ValidToDate = row.ValidToDate,
            Destination = DashboardHomeComposition.Destination(DashboardDestinationKey.RevisionPortfolio,
                DashboardHomeComposition.Args(("openApprovalId", row.Id.ToString(CultureInfo.InvariantCulture)))),
            Severity = row.IsExpired(today) || row.OverdueChecklistTasksForAttention > 0 || row.ValidToDate <= highSeverityDate ? "high" : "medium"
        };
    }
}

/// <summary>The person certification dashboard: active certifications and new person applications.</summary>
public sealed class PersonCertificationDashboardHomeRoleBuilder(
    IDashboardHomeQuery dataAccess,
    IPersonCertificationDashboardHomeQuery applicationQuery,
    IOptions<DashboardHomeOptions> options)
{
    public bool CanBuild(CurrentEmployeeContext userContext) => true;

    public async Task<DashboardHomeResponseDto> BuildAsync(DashboardHomeBuildContext context, CancellationToken cancellationToken)
    {
        var activeCount = await dataAccess.CountActivePersonCertificationsAsync(cancellationToken);
        var applications = await applicationQuery.GetNewPersonApplicationRowsAsync(cancellationToken);
        // Applications submitted on or before this cutoff are high severity. With a 14-day window,
        // an application submitted 14 days or more before Now is high and a newer one is medium.
        // Here Now keeps its time of day.
        var highSeverityCutoff = context.Now.AddDays(-options.Value.HighSeverityWindowDays);
        // The KPI counts every new application, while the list takes only the first
        // PriorityListMaxItems in the order the query returns them.
        return new DashboardHomeResponseDto
        {
            Kpis =
            [
                DashboardHomeComposition.Kpi("active-person-certifications", "Aktive personsertifikater", activeCount, DashboardDestinationKey.ApprovalsPeopleList),
                DashboardHomeComposition.Kpi("application-pending", "Nye søknader", applications.Count, DashboardDestinationKey.ApplicationsList),
            ],
            Priorities = applications
                .Take(options.Value.PriorityListMaxItems)
                .Select(row => new DashboardHomePriorityItemDto
                {
                    Id = $"application-{row.Id}",
                    Kind = "application-pending",
                    Title = $"{row.ApprovalTypeId} søknad – {row.ApplicantName}",
                    Subtitle = $"Sendt inn {row.SubmittedAt.ToLocalTime().ToString("dd.MM.yyyy", CultureInfo.GetCultureInfo("nb-NO"))}",
                    ApprovalTypeCode = row.ApprovalTypeId.ToString(),
                    DueDate = row.SubmittedAt,
                    Destination = DashboardHomeComposition.Destination(DashboardDestinationKey.ApplicationDetails,
                        DashboardHomeComposition.Args(("id", row.Id.ToString()))),
                    Severity = row.SubmittedAt <= highSeverityCutoff ? "high" : "medium"
                })
                .ToList()
        };
    }
}
