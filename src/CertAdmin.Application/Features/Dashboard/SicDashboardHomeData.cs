using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Dashboard;

/// <summary>
/// 심사원 홈 대시보드 집계 — 리스트/셸 홈과 분리된 읽기 전용 DTO.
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
    public string Number { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? HolderName { get; set; }
    public string? ApprovalTypeCode { get; set; }
    public DateTime? ValidToDate { get; set; }
}

public sealed class DashboardPriorityApplicationRow
{
    public Guid Id { get; set; }
    public string ApplicantName { get; set; } = string.Empty;
    public ApprovalTypeId ApprovalTypeId { get; set; }
    public DateTime SubmittedAt { get; set; }
    public int ProjectLeaderAssignmentCount { get; set; }
    public string? AssignedByName { get; set; }
    public string? LatestWorkflowComment { get; set; }
}
