/*
 * Wraps one approval's dashboard data, an optional checklist summary and an optional list of
 * checklist tasks, and derives revision flags, task counts and an attention state from them.
 * Members based on the summary fall back to zero or false when there is no summary. Members based
 * on tasks read the private Tasks property, which throws until a task list is supplied, either at
 * construction or through WithChecklistTasks. The captured clock decides whether tasks are
 * overdue. Date-window checks take a RevisionUrgencyWindow built by its For factory.
 */
using CertAdmin.Application.Features.Reports;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Dashboard;

public sealed class RevisionRow
{
    private readonly RevisionApprovalRow _approval;
    private readonly RevisionChecklistSummaryRow? _checklistSummary;
    private readonly IReadOnlyCollection<RevisionChecklistTaskRow>? _tasks;
    /// <summary>
    /// Clock reading fixed at construction, so every overdue check in Sections and FirstOverdueTask
    /// uses the same instant. WithChecklistTasks passes it on unchanged.
    /// </summary>
    private readonly DateTime _now;

    public RevisionRow(
        RevisionApprovalRow approval,
        RevisionChecklistSummaryRow? checklistSummary,
        IReadOnlyCollection<RevisionChecklistTaskRow>? tasks,
        DateTime now)
    {
        _approval = approval;
        _checklistSummary = checklistSummary;
        _tasks = tasks;
        _now = now;
        Id = approval.Id;
        ApprovalTypeId = approval.ApprovalTypeId;
        ApprovalTypeCode = approval.ApprovalTypeCode;
        Number = approval.Number;
        Name = approval.Name;
        HolderName = approval.HolderName;
        ValidToDate = approval.ValidToDate;
        RenewalSentDate = approval.RenewalSentDate;
        RenewalRecvDate = approval.RenewalRecvDate;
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
    public ApprovalTypeId ApprovalTypeId { get; }
    public string? ApprovalTypeCode { get; }
    public string? Number { get; }
    public string? Name { get; }
    public string? HolderName { get; }
    public DateTime? ValidToDate { get; }
    public DateTime? RenewalSentDate { get; }
    public DateTime? RenewalRecvDate { get; }
    public bool UnderRevision { get; }
    public int? RevisionOfficerId { get; }
    public string? RevisionOfficerName { get; }
    public int? QualityAssurerId { get; }
    public string? QualityAssurerName { get; }
    public int? ControlProjectManagerId { get; }
    public string? ControlProjectManagerName { get; }
    public bool HasAnyChecklist { get; }

    public int? RevisionChecklistId => _checklistSummary?.RevisionChecklistId;
    public bool HasActiveChecklist => RevisionChecklistId.HasValue;
    public int TotalChecklistTasks => _checklistSummary?.TotalTasks ?? 0;
    public int CompletedChecklistTasks => _checklistSummary?.CompletedTasks ?? 0;
    public int IncompleteChecklistTasks => _checklistSummary?.IncompleteTasks ?? 0;
    public int OverdueChecklistTasks => _checklistSummary?.OverdueTasks ?? 0;
    public bool IsChecklistCompleted => _checklistSummary?.CompletedAt is not null;
    /// <summary>
    /// True only when a checklist is active and fewer tasks are completed than exist, e.g. 5 of 7.
    /// With no summary, both counts are zero, so this is false.
    /// </summary>
    public bool HasIncompleteChecklist => HasActiveChecklist && TotalChecklistTasks > CompletedChecklistTasks;
    public bool HasIncompleteChecklistForAttention => HasIncompleteChecklist && !IsChecklistCompleted;
    /// <summary>
    /// Once the checklist has a completion time, open and overdue counts report zero for attention,
    /// even if the summary still counts incomplete tasks.
    /// </summary>
    public int OpenChecklistTasksForAttention => IsChecklistCompleted ? 0 : IncompleteChecklistTasks;
    public int OverdueChecklistTasksForAttention => IsChecklistCompleted ? 0 : OverdueChecklistTasks;

    public bool IsActiveRevisionWork =>
        UnderRevision || (HasActiveChecklist && !IsChecklistCompleted);

    public bool IsWaitingForReply => RenewalReplyRules.IsWaitingForReply(RenewalSentDate, RenewalRecvDate);

    public bool IsMissingRevisionTeam =>
        RevisionOfficerId is null || QualityAssurerId is null;

    /// <summary>
    /// Uses the earliest overdue task's due date when tasks are loaded. If tasks are missing or
    /// none is overdue, it falls back to the summary's stored date. The null check on _tasks avoids
    /// the throwing Tasks property.
    /// </summary>
    public DateTime? FirstOverdueTaskDueDate =>
        (_tasks is null ? null : FirstOverdueTask?.DueDate) ?? _checklistSummary?.FirstOverdueTaskDueDate;

    public bool HasChecklistDetail => _tasks is not null;

    /// <summary>
    /// Returns a new row with the same approval, summary and clock, so members based on tasks
    /// become usable without reloading the approval.
    /// </summary>
    public RevisionRow WithChecklistTasks(IReadOnlyCollection<RevisionChecklistTaskRow> tasks) =>
        new(_approval, _checklistSummary, tasks, _now);

    /// <summary>
    /// Groups tasks by trimmed section title, ignoring case, so " Intro" and "intro" form one
    /// section. Each section takes the lowest section number in its group and the first task's
    /// trimmed title, and sections are ordered by that number.
    /// </summary>
    public IReadOnlyCollection<RevisionChecklistStage> Sections =>
        Tasks.GroupBy(task => task.SectionTitle.Trim(), StringComparer.OrdinalIgnoreCase)
            .Select(group => new RevisionChecklistStage(
                group.Min(task => task.SectionNumber),
                group.First().SectionTitle.Trim(),
                group.Count(),
                group.Count(task => task.IsComplete),
                group.Count(task => task.IsOverdue(_now))))
            .OrderBy(section => section.SectionNumber)
            .ToList();

    /// <summary>
    /// Each count covers incomplete tasks whose AssignedTo equals the given string, ignoring case.
    /// The project-leader count also requires the task to be active.
    /// </summary>
    public int OpenHolderTasks => CountOpenTasks(task => IsAssignedTo(task, "Innehaver"));
    public int OpenInternalTasks => CountOpenTasks(task => IsAssignedTo(task, "IXVINEX"));
    public int ProjectLeaderActionTasks => CountOpenTasks(task => task.IsActive && IsAssignedTo(task, "Prosjektleder"));
    public RevisionChecklistTaskRow? ActiveHolderTask => FirstActiveOpenTask("Innehaver");
    public RevisionChecklistTaskRow? ProjectLeaderActionTask => FirstActiveOpenTask("Prosjektleder");

    public RevisionChecklistTaskRow? FirstOverdueTask =>
        Tasks.Where(task => task.IsOverdue(_now))
            .OrderBy(task => task.DueDate)
            .ThenBy(task => task.SectionNumber)
            .ThenBy(task => task.Order)
            .FirstOrDefault();

    /// <summary>
    /// Checks run in priority order: a completed or no-longer-incomplete checklist first, then any
    /// overdue task, then an active open holder task, then project-leader work, and last any other
    /// open task. For example, a row with one overdue task and one active holder task reports
    /// Overdue. Past the first check, this reads Tasks, so it throws when tasks are not loaded.
    /// </summary>
    public DashboardHomeChecklistAttentionState AttentionState
    {
        get
        {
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

            // Reached when the summary says work remains but no open task matched the earlier
            // checks. A task list with zero open tasks maps back to Completed.
            return CountOpenTasks(_ => true) > 0
                ? DashboardHomeChecklistAttentionState.InternalWork
                : DashboardHomeChecklistAttentionState.Completed;
        }
    }

    public bool ChecklistWaitsOnProjectLeader =>
        AttentionState is DashboardHomeChecklistAttentionState.Overdue
            or DashboardHomeChecklistAttentionState.ProjectLeaderAction;
    /// <summary>
    /// Strict comparison: a validity date equal to today is not yet expired, but it does count as
    /// within the follow-up window below.
    /// </summary>
    public bool IsExpired(DateTime today) => ValidToDate is { } validTo && validTo < today;

    /// <summary>
    /// Inclusive at both ends, from today through the window end.
    /// </summary>
    private bool IsDueWithinFollowUpWindow(RevisionUrgencyWindow window) =>
        ValidToDate is { } validTo && validTo >= window.Today && validTo <= window.FollowUpWindowEnd;

    /// <summary>
    /// Flags rows without a revision officer or quality assurer only when they are due soon or
    /// waiting on a renewal reply. An expired row alone does not count.
    /// </summary>
    public bool IsMissingTeam(RevisionUrgencyWindow window) =>
        (IsDueWithinFollowUpWindow(window) || IsWaitingForReply) && IsMissingRevisionTeam;

    public bool IsInFollowUp(RevisionUrgencyWindow window) =>
        IsDueWithinFollowUpWindow(window) || IsExpired(window.Today) || IsWaitingForReply
        || UnderRevision || HasIncompleteChecklistForAttention;

    /// <summary>
    /// Guards every member based on tasks. Rows built without tasks throw here instead of reporting
    /// empty results.
    /// </summary>
    private IReadOnlyCollection<RevisionChecklistTaskRow> Tasks => _tasks
        ?? throw new InvalidOperationException($"Revision row {Id} was loaded without its checklist tasks.");

    /// <summary>
    /// Picks the first active, incomplete task for the assignee in checklist order: by section
    /// number, then by order within the section.
    /// </summary>
    private RevisionChecklistTaskRow? FirstActiveOpenTask(string assignee) =>
        Tasks.Where(task => task.IsActive && !task.IsComplete && IsAssignedTo(task, assignee))
            .OrderBy(task => task.SectionNumber)
            .ThenBy(task => task.Order)
            .FirstOrDefault();

    private int CountOpenTasks(Func<RevisionChecklistTaskRow, bool> predicate) =>
        Tasks.Count(task => !task.IsComplete && predicate(task));

    private static bool IsAssignedTo(RevisionChecklistTaskRow task, string assignee) =>
        string.Equals(task.AssignedTo, assignee, StringComparison.OrdinalIgnoreCase);
}

public sealed record RevisionUrgencyWindow(
    DateTime Today,
    DateTime HighSeverityDate,
    DateTime FollowUpWindowEnd)
{
    /// <summary>
    /// Both limits start from the date part of now, so the time of day never shifts them. The
    /// follow-up end is never earlier than the high-severity date. For example, with 60
    /// high-severity days and a one-month follow-up window, the end moves out to day 60.
    /// </summary>
    public static RevisionUrgencyWindow For(DateTime now, DashboardHomeOptions options)
    {
        var highSeverityDate = now.Date.AddDays(options.HighSeverityWindowDays);
        var followUpWindowEnd = now.Date.AddMonths(options.RevisionFollowUpWindowMonths);
        return new RevisionUrgencyWindow(
            now.Date,
            highSeverityDate,
            followUpWindowEnd > highSeverityDate ? followUpWindowEnd : highSeverityDate);
    }
}
