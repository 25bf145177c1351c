/*
 * Turns a revision row and its urgency into a dashboard priority item by copying row fields,
 * adding checklist detail only when the row has it, and choosing where the item links. Expired,
 * missing-team and waiting-response kinds link to the portfolio with a matching workflow filter.
 * Other kinds link to the checklist when it needs attention and to the portfolio otherwise.
 * Checklist data and the shown attention state are both null unless the row has an active
 * checklist.
 */
using CertAdmin.Application.Features.Reports;

namespace CertAdmin.Application.Features.Dashboard;

internal static class RevisionItemFactory
{
    public static DashboardHomePriorityItemDto Create(
        RevisionRow row,
        RevisionUrgency urgency,
        bool assignedToCurrentUser,
        bool canCreateChecklist = false)
    {
        // The Id joins the kind's wire value and the row id, for example "<kind>-42" for row 42,
        // so one approval listed under two kinds gets two distinct ids.
        var item = new DashboardHomePriorityItemDto
        {
            Id = $"{DashboardContractValues.WireValue(urgency.Kind)}-{row.Id}",
            Kind = urgency.Kind,
            ApprovalId = row.Id,
            ApprovalNumber = row.Number,
            ApprovalName = row.Name,
            HolderName = row.HolderName,
            ProjectLeaderName = row.RevisionOfficerName,
            QualityAssurerName = row.QualityAssurerName,
            ControlProjectManagerName = row.ControlProjectManagerName,
            ApprovalTypeCode = row.ApprovalTypeCode,
            DueDate = urgency.DueDate(row),
            ValidToDate = row.ValidToDate,
            Checklist = row.HasChecklistDetail ? CreateChecklist(row) : null,
            AttentionState = row.HasChecklistDetail ? GetShownAttentionState(urgency.Kind, row) : null,
            Renewal = row.IsWaitingForReply ? new DashboardHomePriorityRenewalDto { WaitingForResponse = true } : null,
            Destination = CreateDestination(row, urgency.Kind, assignedToCurrentUser),
            CanCreateChecklist = canCreateChecklist
        };

        return item;
    }

    private static DashboardDestinationDto CreateDestination(RevisionRow row, DashboardPriorityKind kind, bool assignedToCurrentUser)
    {
        DashboardRevisionWorkflowFilter? workflowFilter = kind switch
        {
            DashboardPriorityKind.RevisionExpired => DashboardRevisionWorkflowFilter.Expired,
            DashboardPriorityKind.RevisionTeamMissing => DashboardRevisionWorkflowFilter.MissingTeam,
            DashboardPriorityKind.RevisionWaitingResponse => DashboardRevisionWorkflowFilter.WaitingForReply,
            _ => null
        };
        // Only kinds without a workflow filter can link to the checklist. The task link prefers
        // the first overdue task, falls back to the project leader action task, and stays null
        // without checklist detail.
        if (workflowFilter is null && row.HasIncompleteChecklistForAttention)
        {
            return new DashboardDestinationDto
            {
                Key = DashboardDestinationKey.RevisionChecklist,
                ApprovalId = row.Id,
                TaskId = row.HasChecklistDetail
                    ? (row.FirstOverdueTask ?? row.ProjectLeaderActionTask)?.TaskId
                    : null
            };
        }

        // A null filter becomes the enum's default value here. AssignedToCurrentUser is either
        // true or null, never false.
        return new DashboardDestinationDto
        {
            Key = DashboardDestinationKey.RevisionPortfolio,
            OpenApprovalId = row.Id,
            WorkflowFilter = workflowFilter.GetValueOrDefault(),
            AssignedToCurrentUser = assignedToCurrentUser ? true : null
        };
    }

    private static DashboardHomePriorityChecklistDto? CreateChecklist(RevisionRow row)
    {
        if (!row.HasActiveChecklist)
        {
            return null;
        }

        // The same sections feed both counts and the list. Zero-task sections count toward
        // TotalSections but never toward CompletedSections.
        var sections = row.Sections;
        return new DashboardHomePriorityChecklistDto
        {
            AttentionState = row.AttentionState,
            CompletedTasks = row.CompletedChecklistTasks,
            TotalTasks = row.TotalChecklistTasks,
            IncompleteTasks = row.IncompleteChecklistTasks,
            OverdueTasks = row.OverdueChecklistTasks,
            OpenHolderTasks = row.OpenHolderTasks,
            OpenInternalTasks = row.OpenInternalTasks,
            ProjectLeaderActionTasks = row.ProjectLeaderActionTasks,
            CompletedSections = sections.Count(section => section.IsComplete),
            TotalSections = sections.Count,
            ActiveHolderTask = CreateTaskReference(row.ActiveHolderTask),
            ProjectLeaderActionTask = CreateTaskReference(row.ProjectLeaderActionTask),
            FirstOverdueTask = CreateTaskReference(row.FirstOverdueTask),
            Sections = sections.Select(section => new DashboardHomePriorityChecklistSectionDto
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

    private static DashboardHomePriorityChecklistTaskRefDto? CreateTaskReference(RevisionChecklistTaskRow? task)
    {
        // A null task gives a null reference; otherwise only the section title and description are
        // kept.
        return task is null
            ? null
            : new DashboardHomePriorityChecklistTaskRefDto
            {
                SectionTitle = task.SectionTitle,
                Description = task.Description
            };
    }

    private static DashboardHomeChecklistAttentionState? GetShownAttentionState(DashboardPriorityKind kind, RevisionRow row)
    {
        if (!row.HasActiveChecklist)
        {
            return null;
        }

        var attentionState = row.AttentionState;
        // For the active kind, a Completed state is hidden by returning null. Every other kind and
        // state passes through unchanged, while the checklist object still carries the row's
        // state.
        return kind == DashboardPriorityKind.RevisionActive
               && attentionState == DashboardHomeChecklistAttentionState.Completed
            ? null
            : attentionState;
    }
}
