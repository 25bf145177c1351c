using CertAdmin.Application.Authentication;
using CertAdmin.Application.Features.Reports;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Dashboard;

/// <summary>What a dashboard builder builds for: the time and the signed-in employee.</summary>
public sealed record DashboardHomeBuildContext(DateTime Now, CurrentEmployeeContext Employee);

/// <summary>Labels and destinations shared by the dashboard builders.</summary>
public static class DashboardHomeComposition
{
    public static string BuildExpiringWithinDaysLabel(int days) => $"Utløper innen {days} dager";

    public static DashboardDestinationDto Destination(DashboardDestinationKey key) => new() { Key = key };

    public static DashboardDestinationDto Destination(DashboardDestinationKey key, Dictionary<string, string> args) =>
        new() { Key = key, Args = args };

    public static Dictionary<string, string> Args(params (string Key, string Value)[] pairs) =>
        pairs.ToDictionary(pair => pair.Key, pair => pair.Value);

    /// <summary>An application assigned to the employee, as a priority item.</summary>
    internal static DashboardHomePriorityItemDto AssignedApplication(DashboardPriorityApplicationRow row) => new()
    {
        Id = $"application-{row.Id}",
        Kind = "application-assigned",
        Title = $"{row.ApprovalTypeId} søknad – {row.ApplicantName}",
        Subtitle = string.IsNullOrWhiteSpace(row.AssignedByName)
            ? row.LatestWorkflowComment ?? string.Empty
            : $"Tildelt av {row.AssignedByName}",
        ApprovalTypeCode = row.ApprovalTypeId.ToString(),
        DueDate = row.SubmittedAt,
        Destination = Destination(DashboardDestinationKey.ApplicationDetails, Args(("id", row.Id.ToString()))),
        Severity = "medium"
    };

    internal static DashboardHomeKpiDto Kpi(string id, string label, int value, DashboardDestinationKey destination) =>
        new() { Id = id, Label = label, Value = value, Destination = Destination(destination) };
}

public sealed record ProjectLeaderRevisionApprovalRow(
    int Id,
    string ApprovalTypeCode,
    string Number,
    string Name,
    string HolderName,
    DateTime? ValidToDate,
    RenewalIntent? RenewalIntent,
    bool UnderRevision,
    int? RevisionOfficerId,
    string? RevisionOfficerName,
    int? QualityAssurerId,
    string? QualityAssurerName,
    int? ControlProjectManagerId,
    string? ControlProjectManagerName,
    bool HasAnyChecklist);

public sealed class ProjectLeaderRevisionChecklistSectionRow
{
    public int? RevisionChecklistId { get; set; }
    public int SectionNumber { get; set; }
    public string Title { get; set; } = string.Empty;
    public int TotalTasks { get; set; }
    public int CompletedTasks { get; set; }
    public int OverdueTasks { get; set; }
    public int IncompleteTasks => TotalTasks - CompletedTasks;
    public bool IsComplete => TotalTasks > 0 && CompletedTasks >= TotalTasks;
}

public sealed record ProjectLeaderRevisionChecklistTaskRow(
    int TaskId,
    int SectionNumber,
    string SectionTitle,
    string Description,
    string? AssignedTo,
    DateTime? DueDate,
    int Order,
    bool IsActive,
    bool IsComplete)
{
    /// <summary>Not done and due before the given day.</summary>
    public bool IsOverdue(DateTime now) => !IsComplete && DueDate is DateTime due && due.Date < now.Date;
}

/// <summary>Which page of the project leader's revision list.</summary>
public sealed class ProjectLeaderRevisionListPageParams
{
    [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue)]
    public int Page { get; set; } = 1;

    [System.ComponentModel.DataAnnotations.Range(1, 100)]
    public int PageSize { get; set; } = 25;
}

/// <summary>One page of the project leader's revision rows, with the counts per approval type.</summary>
public sealed record ProjectLeaderRevisionListPageData(
    List<ProjectLeaderRevisionRow> Rows,
    List<ProjectLeaderRevisionApprovalTypeCount> ApprovalTypeCounts,
    int TotalCount);

/// <summary>
/// Something that happened on the project leader's approvals: which approval, what happened, when and by whom;
/// the caller's query fills it.
/// </summary>
public sealed class ProjectLeaderRecentActivityRow
{
    public ProjectLeaderRecentActivityContext Context { get; set; }

    public int ApprovalId { get; set; }

    public string ApprovalNumber { get; set; } = string.Empty;

    public string Action { get; set; } = string.Empty;

    public DateTime CreatedDate { get; set; }

    public string? ChangedByDisplayName { get; set; }
}
