/*
 * Data shapes for the project leader revision list: a page object with its priority items, counts
 * per approval type, a total count and paging values. It also holds a count pair and a
 * per-approval checklist summary row.
 */
using CertAdmin.Application.Features.Reports;
using CertAdmin.Domain.Entities;

namespace CertAdmin.Application.Features.Dashboard;

public sealed class ProjectLeaderRevisionListPageDto
{
    public List<DashboardHomePriorityItemDto> Items { get; set; } = [];
    public List<ProjectLeaderRevisionApprovalTypeCountDto> ApprovalTypeCounts { get; set; } = [];
    public int TotalCount { get; set; }
    public int Page { get; set; }
    public int PageSize { get; set; }
}

public sealed class ProjectLeaderRevisionApprovalTypeCountDto
{
    public string ApprovalTypeCode { get; set; } = string.Empty;
    public int Count { get; set; }
}

/// <summary>
/// Same pair as the count DTO, but as an immutable record.
/// </summary>
public sealed record ProjectLeaderRevisionApprovalTypeCount(string ApprovalTypeCode, int Count);

public sealed class RevisionChecklistSummaryRow
{
    public int ApprovalId { get; set; }
    public int? RevisionChecklistId { get; set; }
    public string? RevisionChecklistTitle { get; set; }
    public bool IsActive { get; set; }
    public DateTime? CompletedAt { get; set; }
    public int TotalTasks { get; set; }
    public int CompletedTasks { get; set; }
    public int OverdueTasks { get; set; }
    public DateTime? FirstOverdueTaskDueDate { get; set; }
    /// <summary>
    /// Both values come from the two counts: 10 total with 7 completed gives 3 incomplete and
    /// IsIncomplete true. If completed exceeds total, the difference is negative and IsIncomplete
    /// is false.
    /// </summary>
    public int IncompleteTasks => TotalTasks - CompletedTasks;
    public bool IsIncomplete => TotalTasks > CompletedTasks;
}
