/*
 * Builds the dashboard home response for the SIC role from a single data query. BuildAsync fetches
 * counts and priority rows for context.Now, turns the counts into five fixed KPI tiles with
 * Norwegian labels and navigation destinations, and merges pending applications followed by
 * expiring product approvals into a priority list capped at PriorityListMaxItems. Each priority's
 * severity comes from HighSeverityWindowDays measured against that same now value.
 */
using System.Globalization;
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Features.Reports;
using System.Linq;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Dashboard;

public class SicDashboardHomeRoleBuilder
{
    private static readonly CultureInfo NorwegianCulture = CultureInfo.GetCultureInfo("nb-NO");

    private readonly IDashboardHomeQuery _dataAccess;
    private readonly DashboardHomeOptions _options;

    public SicDashboardHomeRoleBuilder(IDashboardHomeQuery dataAccess, IOptions<DashboardHomeOptions> options)
    {
        _dataAccess = dataAccess;
        // The options value is read once here, so this instance keeps the window sizes and list
        // limit it was built with.
        _options = options.Value;
    }

    /// <summary>
    /// Accepts every employee context; the user's role is not inspected here.
    /// </summary>
    public bool CanBuild(CurrentEmployeeContext userContext) => true;

    public async Task<DashboardHomeResponseDto> BuildAsync(DashboardHomeBuildContext context, CancellationToken cancellationToken)
    {
        var data = await _dataAccess.GetSicDashboardDataAsync(context.Now, cancellationToken);

        // Concat keeps order, so all applications come before any approval, and Take trims the
        // combined list: with a limit of 5 and 7 pending applications, no approvals appear. Order
        // within each group is the order the query returns.
        var priorities = data.ApplicationPendingPriorities
            .Select(row => CreateApplicationPendingPriority(context.Now, row))
            .Concat(data.ExpiringProductApprovals.Select(row => CreateExpiringProductApprovalPriority(context.Now, row)))
            .Take(_options.PriorityListMaxItems)
            .ToList();

        return new DashboardHomeResponseDto
        {
            Kpis =
            [
                new DashboardHomeKpiDto
                {
                    // Tile ids are fixed strings, so each of the five tiles can be told apart
                    // across responses; this one links back to the dashboard home itself.
                    Id = "expiring-window",
                    Label = DashboardHomeComposition.BuildExpiringWithinDaysLabel(_options.SicExpiringWindowDays),
                    Value = data.ExpiringSoonCount,
                    Destination = DashboardHomeComposition.Destination(DashboardDestinationKey.DashboardHome)
                },
                new DashboardHomeKpiDto
                {
                    Id = "renewal-pending",
                    Label = "Fornyelser til oppfølging",
                    Value = data.RenewalPendingCount,
                    Destination = DashboardHomeComposition.Destination(DashboardDestinationKey.ReportsRenewalPending)
                },
                new DashboardHomeKpiDto
                {
                    Id = "contract-pending",
                    Label = "Kontrakter til oppfølging",
                    Value = data.ContractPendingCount,
                    Destination = DashboardHomeComposition.Destination(DashboardDestinationKey.ReportsContractPending)
                },
                new DashboardHomeKpiDto
                {
                    Id = "application-pending",
                    Label = "Nye søknader",
                    Value = data.ApplicationPendingCount,
                    Destination = DashboardHomeComposition.Destination(DashboardDestinationKey.ApplicationsList)
                },
                new DashboardHomeKpiDto
                {
                    Id = "open-followups",
                    Label = "Åpne oppfølginger",
                    Value = data.OpenFollowUpCount,
                    Destination = DashboardHomeComposition.Destination(DashboardDestinationKey.FollowUpsList)
                }
            ],
            Priorities = priorities
        };
    }

    private DashboardHomePriorityItemDto CreateApplicationPendingPriority(DateTime now, DashboardPriorityApplicationRow row)
    {
        // Applications submitted at least HighSeverityWindowDays before now are high. Example:
        // with a window of 7, one submitted 8 days ago is high and one submitted 3 days ago is
        // medium.
        var mediumOrLongerCutoff = now.AddDays(-_options.HighSeverityWindowDays);
        return new DashboardHomePriorityItemDto
        {
            Id = $"application-{row.Id}",
            Kind = "application-pending",
            Title = $"{row.ApprovalTypeId} søknad – {row.ApplicantName}",
            Subtitle = $"Sendt inn {row.SubmittedAt.ToLocalTime().ToString("dd.MM.yyyy", NorwegianCulture)}",
            ApprovalTypeCode = row.ApprovalTypeId.ToString(),
            DueDate = row.SubmittedAt,
            Destination = DashboardHomeComposition.Destination(
                DashboardDestinationKey.ApplicationDetails,
                new Dictionary<string, string> { ["id"] = row.Id.ToString() }),
            Severity = row.SubmittedAt <= mediumOrLongerCutoff ? "high" : "medium"
        };
    }

    /// <summary>
    /// Severity looks forward from today's midnight: with a window of 7, an approval valid to 7
    /// days ahead at 00:00 or earlier, including ones already expired, is high, while 8 days ahead
    /// is medium; a null ValidToDate is always medium.
    /// </summary>
    private DashboardHomePriorityItemDto CreateExpiringProductApprovalPriority(DateTime now, DashboardPriorityApprovalRow row)
    {
        return new DashboardHomePriorityItemDto
        {
            Id = $"approval-{row.Id}",
            Kind = "approval-expiry",
            Title = $"{row.ApprovalTypeCode ?? string.Empty} {row.Number} {row.Name}",
            Subtitle = row.HolderName ?? string.Empty,
            ApprovalTypeCode = row.ApprovalTypeCode,
            DueDate = row.ValidToDate,
            Destination = DashboardHomeComposition.Destination(
                DashboardDestinationKey.ApprovalsDetails,
                new Dictionary<string, string> { ["id"] = row.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) }),
            Severity = row.ValidToDate.HasValue && row.ValidToDate.Value <= now.Date.AddDays(_options.HighSeverityWindowDays) ? "high" : "medium"
        };
    }
}
