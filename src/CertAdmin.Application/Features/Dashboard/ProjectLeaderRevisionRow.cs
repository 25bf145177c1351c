/*
 * Combines one approval's dashboard data with its revision checklist summary, per-section counts
 * and individual tasks into a read-only row. From these it derives progress, open-task counts by
 * assignee and an attention state. The constructor copies the approval fields and merges sections
 * whose trimmed titles match, ignoring case. Summary-based counts fall back to zero when no
 * summary is given, while task-based properties enumerate the task collection again on every
 * access. AttentionState and RequiresImmediateAttention combine these values into dashboard
 * decisions.
 */
using CertAdmin.Application.Features.Reports;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Dashboard;

public sealed class ProjectLeaderRevisionRow
{
    /// <summary>
    /// Assignee values are compared with ordinal, case-insensitive equality against each task's
    /// AssignedTo; any other value, including null, counts toward OpenOtherTasks.
    /// </summary>
    private const string HolderAssignee = "Innehaver";
    private const string InternalAssignee = "IXVINEX";
    private const string ProjectLeaderAssignee = "Prosjektleder";

    private readonly RevisionChecklistSummaryRow? _checklistSummary;
    private readonly IReadOnlyCollection<ProjectLeaderRevisionChecklistSectionRow> _sections;
    private readonly IReadOnlyCollection<ProjectLeaderRevisionChecklistTaskRow> _tasks;
    /// <summary>
    /// Used only by FirstOverdueTask to decide which tasks count as overdue.
    /// </summary>
    private readonly DateTime _referenceDateUtc;

    public ProjectLeaderRevisionRow(
        ProjectLeaderRevisionApprovalRow approval,
        RevisionChecklistSummaryRow? checklistSummary,
        IReadOnlyCollection<ProjectLeaderRevisionChecklistSectionRow> sections,
        IReadOnlyCollection<ProjectLeaderRevisionChecklistTaskRow> tasks,
        DateTime referenceDateUtc)
    {
        _checklistSummary = checklistSummary;
        // Sections whose titles match after trimming, ignoring case, become one section. It keeps
        // the first section's checklist id and trimmed title, takes the lowest section number and
        // sums the counts. For example, "Dokumenter" numbered 3 with 4 tasks followed by "
        // dokumenter " numbered 1 with 2 tasks become "Dokumenter", numbered 1, with 6 tasks.
        _sections = sections
            .GroupBy(section => section.Title.Trim(), StringComparer.OrdinalIgnoreCase)
            .Select(group => new ProjectLeaderRevisionChecklistSectionRow
            {
                RevisionChecklistId = group.First().RevisionChecklistId,
                SectionNumber = group.Min(section => section.SectionNumber),
                Title = group.First().Title.Trim(),
                TotalTasks = group.Sum(section => section.TotalTasks),
                CompletedTasks = group.Sum(section => section.CompletedTasks),
                OverdueTasks = group.Sum(section => section.OverdueTasks)
            })
            .OrderBy(section => section.SectionNumber)
            .ToList();
        _tasks = tasks;
        _referenceDateUtc = referenceDateUtc;
        Id = approval.Id;
        ApprovalTypeCode = approval.ApprovalTypeCode;
        Number = approval.Number;
        Name = approval.Name;
        HolderName = approval.HolderName;
        ValidToDate = approval.ValidToDate;
        RenewalIntent = approval.RenewalIntent;
        UnderRevision = approval.UnderRevision;
        RevisionOfficerId = approval.RevisionOfficerId;
        RevisionOfficerName = approval.RevisionOfficerName;
        QualityAssurerId = approval.QualityAssurerId;
        QualityAssurerName = approval.QualityAssurerName;
        ControlProjectManagerId = approval.ControlProjectManagerId;
        ControlProjectManagerName = approval.ControlProjectManagerName;
        HasAnyChecklist = approval.HasAnyChecklist;
    }

    public int Id { get; }
    public string ApprovalTypeCode { get; }
    public string Number { get; }
    public string Name { get; }
    public string HolderName { get; }
    public DateTime? ValidToDate { get; }
    public RenewalIntent? RenewalIntent { get; }
    public bool UnderRevision { get; }
    public int? RevisionOfficerId { get; }
    public string? RevisionOfficerName { get; }
    public int? QualityAssurerId { get; }
    public string? QualityAssurerName { get; }
    public int? ControlProjectManagerId { get; }
    public string? ControlProjectManagerName { get; }
    public bool HasAnyChecklist { get; }
    /// <summary>
    /// A null summary, or one without a checklist id, makes this false, and every summary-based
    /// count below is then zero.
    /// </summary>
    public bool HasActiveChecklist => _checklistSummary?.RevisionChecklistId.HasValue == true;
    public int TotalChecklistTasks => _checklistSummary?.TotalTasks ?? 0;
    public int CompletedChecklistTasks => _checklistSummary?.CompletedTasks ?? 0;
    public int IncompleteChecklistTasks => _checklistSummary?.IncompleteTasks ?? 0;
    public int OverdueChecklistTasks => _checklistSummary?.OverdueTasks ?? 0;
    /// <summary>
    /// Prefers the earliest overdue task computed from the task list against the reference date;
    /// the summary's date is used only when no task qualifies.
    /// </summary>
    public DateTime? FirstOverdueTaskDueDate => FirstOverdueTask?.DueDate ?? _checklistSummary?.FirstOverdueTaskDueDate;
    public bool IsChecklistCompleted => _checklistSummary?.CompletedAt is not null;
    /// <summary>
    /// Compares summary counts only; for example, 5 of 5 tasks completed gives false even when no
    /// completion time is set.
    /// </summary>
    public bool HasIncompleteChecklist => HasActiveChecklist && TotalChecklistTasks > CompletedChecklistTasks;
    public bool HasIncompleteChecklistForAttention => HasIncompleteChecklist && !IsChecklistCompleted;
    /// <summary>
    /// Once the checklist has a completion time, open and overdue counts are reported as zero for
    /// attention, whatever the summary still holds.
    /// </summary>
    public int OpenChecklistTasksForAttention => IsChecklistCompleted ? 0 : IncompleteChecklistTasks;
    public int OverdueChecklistTasksForAttention => IsChecklistCompleted ? 0 : OverdueChecklistTasks;
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this reads as UnderRevision, or an active
    /// checklist that is not completed.
    /// </summary>
    public bool IsActiveRevisionWork => UnderRevision || HasActiveChecklist && !IsChecklistCompleted;
    public bool IsWaitingForReply => RenewalIntent == CertAdmin.Domain.Utility.RenewalIntent.BeenInContactNotClear;
    /// <summary>
    /// Trim only removes outer spaces left by an empty code or name; an empty Number still leaves a
    /// double space inside.
    /// </summary>
    public string Title => $"{ApprovalTypeCode} {Number} {Name}".Trim();
    public string ChecklistProgressLabel => $"{CompletedChecklistTasks}/{TotalChecklistTasks} oppgaver fullført";
    public int OpenHolderTasks => CountOpenTasks(task => IsAssignedTo(task.AssignedTo, HolderAssignee));
    public int OpenProjectLeaderTasks => CountOpenTasks(task => IsAssignedTo(task.AssignedTo, ProjectLeaderAssignee));
    public int OpenInternalTasks => CountOpenTasks(task => IsAssignedTo(task.AssignedTo, InternalAssignee));
    /// <summary>
    /// Tasks with a null or unrecognised assignee land here, since none of the three comparisons
    /// match them.
    /// </summary>
    public int OpenOtherTasks => CountOpenTasks(task =>
        !IsAssignedTo(task.AssignedTo, HolderAssignee)
        && !IsAssignedTo(task.AssignedTo, ProjectLeaderAssignee)
        && !IsAssignedTo(task.AssignedTo, InternalAssignee));
    /// <summary>
    /// Differs from OpenProjectLeaderTasks only by also requiring the task to be active.
    /// </summary>
    public int ProjectLeaderActionTasks => CountOpenTasks(task => task.IsActive
        && IsAssignedTo(task.AssignedTo, ProjectLeaderAssignee));
    /// <summary>
    /// Picks the first active, incomplete holder task in checklist order, sorted by section number
    /// and then by Order.
    /// </summary>
    public ProjectLeaderRevisionChecklistTaskRow? ActiveHolderTask => _tasks
        .Where(task => task.IsActive && !task.IsComplete && IsAssignedTo(task.AssignedTo, HolderAssignee))
        .OrderBy(task => task.SectionNumber)
        .ThenBy(task => task.Order)
        .FirstOrDefault();
    public ProjectLeaderRevisionChecklistTaskRow? ProjectLeaderActionTask => _tasks
        .Where(task => task.IsActive && !task.IsComplete && IsAssignedTo(task.AssignedTo, ProjectLeaderAssignee))
        .OrderBy(task => task.SectionNumber)
        .ThenBy(task => task.Order)
        .FirstOrDefault();
    /// <summary>
    /// Ties on due date are broken by section number and then by Order.
    /// </summary>
    public ProjectLeaderRevisionChecklistTaskRow? FirstOverdueTask => _tasks
        .Where(task => task.IsOverdue(_referenceDateUtc))
        .OrderBy(task => task.DueDate)
        .ThenBy(task => task.SectionNumber)
        .ThenBy(task => task.Order)
        .FirstOrDefault();
    public IReadOnlyCollection<ProjectLeaderRevisionChecklistSectionRow> Sections => _sections;
    public DashboardHomeChecklistAttentionState AttentionState
    {
        get
        {
            // Checks run in priority order and the first match wins. For example, an unfinished
            // checklist with both an overdue task and an active holder task reports Overdue.
            if (IsChecklistCompleted || !HasIncompleteChecklist)
            {
                return DashboardHomeChecklistAttentionState.Completed;
            }

            if (FirstOverdueTask is not null)
            {
                return DashboardHomeChecklistAttentionState.Overdue;
            }

            if (ActiveHolderTask is not null)
            {
                return DashboardHomeChecklistAttentionState.WaitingForHolder;
            }

            if (ProjectLeaderActionTasks > 0)
            {
                return DashboardHomeChecklistAttentionState.ProjectLeaderAction;
            }

            // Any open task left, whoever it is assigned to, counts as internal work.
            if (OpenInternalTasks > 0 || OpenHolderTasks > 0 || OpenProjectLeaderTasks > 0 || OpenOtherTasks > 0)
            {
                return DashboardHomeChecklistAttentionState.InternalWork;
            }

            // Reached when the summary shows unfinished tasks but the task list holds no
            // incomplete task.
            return DashboardHomeChecklistAttentionState.Completed;
        }
    }
    public bool RequiresImmediateAttention(DateTime today, DateTime highSeverityDate)
    {
        // Three triggers apply: overdue tasks on an uncompleted checklist, an approval that has
        // already expired, or a validity date on or before highSeverityDate while the checklist is
        // unfinished or a renewal reply is pending.
        return OverdueChecklistTasksForAttention > 0
            || IsExpired(today)
            || (ValidToDate is not null && ValidToDate <= highSeverityDate
                && (HasIncompleteChecklistForAttention || IsWaitingForReply));
    }

    public bool IsExpired(DateTime today)
    {
        // Uses a strict comparison, so an approval valid to exactly today is not expired; any
        // time-of-day part takes part in the comparison.
        return ValidToDate is not null && ValidToDate < today;
    }

    private int CountOpenTasks(Func<ProjectLeaderRevisionChecklistTaskRow, bool> predicate)
    {
        // Only incomplete tasks reach the predicate, so every count built on this method excludes
        // completed tasks.
        return _tasks.Count(task => !task.IsComplete && predicate(task));
    }

    private static bool IsAssignedTo(string? assignedTo, string expected)
    {
        // Since expected is always one of the constants, a null assignedTo never matches.
        return string.Equals(assignedTo, expected, StringComparison.OrdinalIgnoreCase);
    }
}
