/*
 * Carries the SIC home dashboard's figures as plain data: a record groups five integer counts with
 * two row lists, and the two row classes hold settable properties with no logic of their own. The
 * using brings in ApprovalTypeId, which the application row needs.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Dashboard;

/// <summary>
/// The figures of the SIC home dashboard: a read-only DTO apart from the list pages.
/// </summary>
public sealed record SicDashboardHomeData(
    int ExpiringSoonCount,
    int RenewalPendingCount,
    int ContractPendingCount,
    int OpenFollowUpCount,
    int ApplicationPendingCount,
    List<DashboardPriorityApprovalRow> ExpiringProductApprovals,
    List<DashboardPriorityApplicationRow> ApplicationPendingPriorities);

public sealed class DashboardPriorityApprovalRow
{
    public int Id { get; set; }
    /// <summary>
    /// Both strings start empty rather than null, while holder, type code and date may stay unset.
    /// </summary>
    public string Number { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? HolderName { get; set; }
    public string? ApprovalTypeCode { get; set; }
    public DateTime? ValidToDate { get; set; }
}

public sealed class DashboardPriorityApplicationRow
{
    /// <summary>
    /// Keyed by a Guid, unlike the int key of the approval row.
    /// </summary>
    public Guid Id { get; set; }
    public string ApplicantName { get; set; } = string.Empty;
    public ApprovalTypeId ApprovalTypeId { get; set; }
    public DateTime SubmittedAt { get; set; }
    public int ProjectLeaderAssignmentCount { get; set; }
    public string? AssignedByName { get; set; }
    public string? LatestWorkflowComment { get; set; }
}
