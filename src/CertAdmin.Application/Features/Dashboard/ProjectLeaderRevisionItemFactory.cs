/*
 * Turns one project leader revision row into a dashboard priority item. It picks the kind,
 * subtitle, due date and severity by testing the row's states in a fixed order. Checklist-driven
 * cases link to the revision checklist, pointing at a specific task when one is known, and put
 * progress in the subtitle. The other cases link to the revision portfolio, filtered to the
 * current user's assignments. Both builders attach the same checklist summary and renewal details,
 * each null when the row has no active checklist or no renewal intent.
 */
using System.Globalization;
using CertAdmin.Application.Features.Reports;

namespace CertAdmin.Application.Features.Dashboard;

internal static class ProjectLeaderRevisionItemFactory
{
    /// <summary>
    /// The order of checks sets the priority, so a row with overdue tasks becomes
    /// "revision-checklist-overdue" even when it is also waiting for a reply. Severity is "high"
    /// for overdue tasks, depends on the date window for an incomplete checklist or a pending
    /// reply, and is "info" for active or not-started work.
    /// </summary>
    public static DashboardHomePriorityItemDto CreateRevisionListItem(
        ProjectLeaderRevisionRow row,
        DateTime now,
        int highSeverityWindowDays,
        bool canCreateChecklist = false)
    {
        var today = now.Date;
        // Example: now is 10 March at 14:00 and highSeverityWindowDays is 30, so today is 10 March
        // 00:00 and highSeverityDate is 9 April 00:00. A ValidToDate on or before that date makes
        // GetSeverity return "high".
        var highSeverityDate = today.AddDays(highSeverityWindowDays);

        if (row.OverdueChecklistTasksForAttention > 0)
        {
            // Here the due date is the earliest overdue task's date, not the approval's
            // ValidToDate as in the other cases.
            return CreateChecklistPriority(
                row,
                "revision-checklist-overdue",
                "Forsinkede sjekklisteoppgaver",
                row.FirstOverdueTaskDueDate,
                "high",
                canCreateChecklist);
        }

        if (row.HasIncompleteChecklistForAttention)
            return CreateChecklistPriority(
                row,
                "revision-checklist-incomplete",
                "Sjekkliste pågår",
                row.ValidToDate,
                GetSeverity(row, today, highSeverityDate),
                canCreateChecklist);

        if (row.IsWaitingForReply)
            return CreatePortfolioPriority(
                row,
                "revision-waiting-response",
                "Venter svar fra innehaver",
                row.ValidToDate,
                GetSeverity(row, today, highSeverityDate),
                canCreateChecklist);

        if (row.IsActiveRevisionWork)
            return CreatePortfolioPriority(
                row,
                "revision-active",
                "Revisjon pågår",
                row.ValidToDate,
                "info",
                canCreateChecklist);

        return CreatePortfolioPriority(
            row,
            "revision-not-started",
            "Ikke startet",
            row.ValidToDate,
            "info",
            canCreateChecklist);
    }

    private static DashboardHomePriorityItemDto CreateChecklistPriority(
        ProjectLeaderRevisionRow row,
        string kind,
        string action,
        DateTime? dueDate,
        string severity,
        bool canCreateChecklist)
    {
        // The Id puts the kind before the approval id, so approval 42 with overdue tasks gets
        // "revision-checklist-overdue-42". The subtitle adds the row's checklist progress label
        // after the action text and a colon.
        return new DashboardHomePriorityItemDto
        {
            Id = $"{kind}-{row.Id}",
            Kind = kind,
            Title = row.Title,
            Subtitle = $"{action}: {row.ChecklistProgressLabel}",
            ApprovalId = row.Id,
            HolderName = row.HolderName,
            ProjectLeaderId = row.RevisionOfficerId,
            ProjectLeaderName = row.RevisionOfficerName,
            QualityAssurerId = row.QualityAssurerId,
            QualityAssurerName = row.QualityAssurerName,
            ControlProjectManagerId = row.ControlProjectManagerId,
            ControlProjectManagerName = row.ControlProjectManagerName,
            ApprovalTypeCode = row.ApprovalTypeCode,
            DueDate = dueDate,
            ValidToDate = row.ValidToDate,
            Checklist = CreateChecklist(row),
            Renewal = CreateRenewal(row),
            Destination = CreateChecklistDestination(row),
            CanCreateChecklist = canCreateChecklist,
            Severity = severity
        };
    }

    private static DashboardHomePriorityItemDto CreatePortfolioPriority(
        ProjectLeaderRevisionRow row,
        string kind,
        string action,
        DateTime? dueDate,
        string severity,
        bool canCreateChecklist)
    {
        // The portfolio destination passes only strings: the approval id in invariant culture,
        // "true" for assignedToCurrentUser (bool.TrueString lower-cased), and "all" as the
        // workflow filter.
        return new DashboardHomePriorityItemDto
        {
            Id = $"{kind}-{row.Id}",
            Kind = kind,
            Title = row.Title,
            Subtitle = action,
            ApprovalId = row.Id,
            HolderName = row.HolderName,
            ProjectLeaderId = row.RevisionOfficerId,
            ProjectLeaderName = row.RevisionOfficerName,
            QualityAssurerId = row.QualityAssurerId,
            QualityAssurerName = row.QualityAssurerName,
            ControlProjectManagerId = row.ControlProjectManagerId,
            ControlProjectManagerName = row.ControlProjectManagerName,
            ApprovalTypeCode = row.ApprovalTypeCode,
            DueDate = dueDate,
            ValidToDate = row.ValidToDate,
            Checklist = CreateChecklist(row),
            Renewal = CreateRenewal(row),
            Destination = DashboardHomeComposition.Destination(
                DashboardDestinationKey.RevisionPortfolio,
                DashboardHomeComposition.Args(("openApprovalId", row.Id.ToString(CultureInfo.InvariantCulture)), ("assignedToCurrentUser", bool.TrueString.ToLowerInvariant()), ("workflowFilter", "all"))),
            CanCreateChecklist = canCreateChecklist,
            Severity = severity
        };
    }

    /// <summary>
    /// Prefers the first overdue task, then falls back to the project leader action task. Returns
    /// null when neither task is present.
    /// </summary>
    private static int? SelectChecklistTaskId(ProjectLeaderRevisionRow row)
    {
        return row.FirstOverdueTask?.TaskId
               ?? row.ProjectLeaderActionTask?.TaskId;
    }

    private static DashboardDestinationDto CreateChecklistDestination(ProjectLeaderRevisionRow row)
    {
        // approvalId is always included. taskId is added only when a task was selected, so without
        // one the checklist destination carries the approval alone.
        var args = DashboardHomeComposition.Args(("approvalId", row.Id.ToString(CultureInfo.InvariantCulture)));
        var taskId = SelectChecklistTaskId(row);
        if (taskId.HasValue)
            args["taskId"] = taskId.Value.ToString(CultureInfo.InvariantCulture);
        return DashboardHomeComposition.Destination(DashboardDestinationKey.RevisionChecklist, args);
    }

    private static string GetSeverity(ProjectLeaderRevisionRow row, DateTime today, DateTime highSeverityDate)
    {
        // Returns "high" when the row is expired as of today or its ValidToDate falls on or before
        // highSeverityDate. A row with no ValidToDate is "medium" unless IsExpired says otherwise.
        return row.IsExpired(today) || (row.ValidToDate.HasValue && row.ValidToDate.Value <= highSeverityDate)
            ? "high"
            : "medium";
    }

    private static DashboardHomePriorityChecklistDto? CreateChecklist(ProjectLeaderRevisionRow row)
    {
        // Without an active checklist the item carries no checklist block, even if the row has
        // task counts.
        if (!row.HasActiveChecklist)
            return null;

        // Task counts are copied from the row as they are. Section counts are derived from
        // row.Sections, and the sections are emitted sorted by SectionNumber. Example: three
        // sections with two complete give 2 completed, 3 total and 1 incomplete.
        return new DashboardHomePriorityChecklistDto
        {
            AttentionState = row.AttentionState,
            CompletedTasks = row.CompletedChecklistTasks,
            TotalTasks = row.TotalChecklistTasks,
            IncompleteTasks = row.IncompleteChecklistTasks,
            OverdueTasks = row.OverdueChecklistTasks,
            OpenHolderTasks = row.OpenHolderTasks,
            OpenInternalTasks = row.OpenInternalTasks,
            OpenProjectLeaderTasks = row.OpenProjectLeaderTasks,
            OpenOtherTasks = row.OpenOtherTasks,
            ProjectLeaderActionTasks = row.ProjectLeaderActionTasks,
            CompletedSections = row.Sections.Count(section => section.IsComplete),
            TotalSections = row.Sections.Count,
            IncompleteSections = row.Sections.Count(section => !section.IsComplete),
            FirstOverdueTaskDueDate = row.FirstOverdueTaskDueDate,
            ActiveHolderTask = CreateTaskReference(row.ActiveHolderTask),
            ProjectLeaderActionTask = CreateTaskReference(row.ProjectLeaderActionTask),
            FirstOverdueTask = CreateTaskReference(row.FirstOverdueTask),
            Sections = row.Sections.OrderBy(section => section.SectionNumber).Select(section => new DashboardHomePriorityChecklistSectionDto
            {
                SectionNumber = section.SectionNumber,
                Title = section.Title,
                CompletedTasks = section.CompletedTasks,
                TotalTasks = section.TotalTasks,
                IncompleteTasks = section.IncompleteTasks,
                OverdueTasks = section.OverdueTasks
            }).ToList()
        };
    }

    private static DashboardHomePriorityChecklistTaskRefDto? CreateTaskReference(ProjectLeaderRevisionChecklistTaskRow? task)
    {
        // An absent task stays null rather than becoming an empty reference object.
        if (task is null)
            return null;

        return new DashboardHomePriorityChecklistTaskRefDto
        {
            TaskId = task.TaskId,
            SectionNumber = task.SectionNumber,
            SectionTitle = task.SectionTitle,
            Description = task.Description,
            DueDate = task.DueDate,
            AssignedTo = task.AssignedTo
        };
    }

    private static DashboardHomePriorityRenewalDto? CreateRenewal(ProjectLeaderRevisionRow row)
    {
        // Intent holds the renewal intent value in its string form. WaitingForResponse repeats the
        // row's waiting-for-reply state, so it can be true even when the item kind is a checklist
        // case.
        if (!row.RenewalIntent.HasValue)
            return null;

        return new DashboardHomePriorityRenewalDto
        {
            Intent = row.RenewalIntent.Value.ToString(),
            WaitingForResponse = row.IsWaitingForReply
        };
    }
}
