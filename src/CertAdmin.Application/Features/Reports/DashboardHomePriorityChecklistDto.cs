
/*
 * Summarises a checklist for the home dashboard's priority view as task and section counts, open
 * tasks split by who they are assigned to, references to notable tasks and a per-section
 * breakdown.
 */
namespace CertAdmin.Application.Features.Reports;

public class DashboardHomePriorityChecklistDto
{
    /// <summary>
    /// Defaults to Completed, so a new instance reads as completed until a caller sets another
    /// state.
    /// </summary>
    public DashboardHomeChecklistAttentionState AttentionState { get; set; } = DashboardHomeChecklistAttentionState.Completed;
    public int CompletedTasks { get; set; }
    public int TotalTasks { get; set; }
    public int IncompleteTasks { get; set; }
    public int OverdueTasks { get; set; }
    public int OpenHolderTasks { get; set; }
    public int OpenInternalTasks { get; set; }
    public int OpenProjectLeaderTasks { get; set; }
    public int OpenOtherTasks { get; set; }
    public int ProjectLeaderActionTasks { get; set; }
    public int CompletedSections { get; set; }
    public int TotalSections { get; set; }
    public int IncompleteSections { get; set; }
    public DateTime? FirstOverdueTaskDueDate { get; set; }
    /// <summary>
    /// These task references are nullable and stay null when no task fits.
    /// </summary>
    public DashboardHomePriorityChecklistTaskRefDto? ActiveHolderTask { get; set; }
    public DashboardHomePriorityChecklistTaskRefDto? ProjectLeaderActionTask { get; set; }
    public DashboardHomePriorityChecklistTaskRefDto? FirstOverdueTask { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new instance has no null Sections.
    /// </summary>
    public List<DashboardHomePriorityChecklistSectionDto> Sections { get; set; } = new();
}

public class DashboardHomePriorityChecklistTaskRefDto
{
    public int TaskId { get; set; }
    public int SectionNumber { get; set; }
    /// <summary>
    /// Text fields start empty rather than null.
    /// </summary>
    public string SectionTitle { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string AssignedTo { get; set; } = string.Empty;
    public DateTime? DueDate { get; set; }
}

public class DashboardHomePriorityChecklistSectionDto
{
    public int SectionNumber { get; set; }
    public string Title { get; set; } = string.Empty;
    public int CompletedTasks { get; set; }
    public int TotalTasks { get; set; }
    public int IncompleteTasks { get; set; }
    public int OverdueTasks { get; set; }
}
