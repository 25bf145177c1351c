/*
 * Defines the data shapes the dashboard home view returns: a state, an optional role, a generation
 * time, and lists of KPIs, priority items and per-project-leader summaries. Priority items and
 * leader summaries can each carry a destination made of a key and optional string arguments. The
 * lists and string fields start as empty values rather than null.
 */
using System;
using System.Collections.Generic;

namespace CertAdmin.Application.Features.Reports;

public class DashboardHomeResponseDto
{
  public DashboardHomeState State { get; set; }
  public DashboardHomeEffectiveRole? EffectiveRole { get; set; }
  public DateTime GeneratedAtUtc { get; set; }
  public List<DashboardHomeKpiDto> Kpis { get; set; } = [];
  public List<DashboardHomePriorityItemDto> Priorities { get; set; } = [];
  public List<DashboardHomeProjectLeaderSummaryDto> ProjectLeaderSummaries { get; set; } = [];
}

public class DashboardDestinationDto
{
  public DashboardDestinationKey Key { get; set; }
  /// <summary>
  /// Args may stay null, while Key always holds some enum value, even when it is only the default.
  /// </summary>
  public Dictionary<string, string>? Args { get; set; }
}

public class DashboardHomePriorityItemDto
{
  public string Id { get; set; } = string.Empty;
  public string Kind { get; set; } = string.Empty;
  public string Title { get; set; } = string.Empty;
  public string Subtitle { get; set; } = string.Empty;
  /// <summary>
  /// Severity is "info" unless it is set to something else.
  /// </summary>
  public string Severity { get; set; } = "info";
  /// <summary>
  /// The nullable ids and names are filled only when an item relates to that person or approval.
  /// </summary>
  public int? ApprovalId { get; set; }
  public string? HolderName { get; set; }
  public int? ProjectLeaderId { get; set; }
  public string? ProjectLeaderName { get; set; }
  public int? QualityAssurerId { get; set; }
  public string? QualityAssurerName { get; set; }
  public int? ControlProjectManagerId { get; set; }
  public string? ControlProjectManagerName { get; set; }
  public DateTime? DueDate { get; set; }
  public DateTime? ValidToDate { get; set; }
  public string? ApprovalTypeCode { get; set; }
  public DashboardHomePriorityChecklistDto? Checklist { get; set; }
  public DashboardHomePriorityRenewalDto? Renewal { get; set; }
  public DashboardDestinationDto? Destination { get; set; }
  /// <summary>
  /// CanCreateChecklist is false unless it is set.
  /// </summary>
  public bool CanCreateChecklist { get; set; }
}

public class DashboardHomeProjectLeaderSummaryDto
{
  public int ProjectLeaderId { get; set; }
  public string ProjectLeaderName { get; set; } = string.Empty;
  /// <summary>
  /// Each count is zero unless it is set.
  /// </summary>
  public int PortfolioRows { get; set; }
  public int UrgentRevisions { get; set; }
  public int ActiveRevisions { get; set; }
  public int WaitingForReply { get; set; }
  public int MissingTeam { get; set; }
  public int OpenChecklistTasks { get; set; }
  public int OverdueChecklistTasks { get; set; }
  public DashboardDestinationDto? Destination { get; set; }
}
