using CertAdmin.Application.Features.Reports;

namespace CertAdmin.Application.Features.Dashboard;

/// <summary>The actionable reason a dashboard revision needs staff attention.</summary>
/// <remarks>
/// The order of the predicates is the authoritative actionable order: the first predicate that
/// matches a revision supplies its one urgency.
/// </remarks>
public sealed record RevisionUrgency(DashboardPriorityKind Kind, int Rank, bool RequiresAttention)
{
    // Strongest work and severe missing facts first. Routine not-started
    // revisions are deliberately last.
    private static readonly (DashboardPriorityKind Kind, Func<RevisionRow, RevisionUrgencyWindow, bool> Matches)[] Kinds =
    [
        (DashboardPriorityKind.RevisionChecklistOverdue, (row, _) => row.OverdueChecklistTasksForAttention > 0),
        (DashboardPriorityKind.RevisionExpired, (row, window) => row.IsExpired(window.Today)),
        (DashboardPriorityKind.RevisionTeamMissing, (row, window) => row.IsMissingTeam(window)),
        (DashboardPriorityKind.RevisionWaitingResponse, (row, _) => row.IsWaitingForReply),
        (DashboardPriorityKind.RevisionChecklistIncomplete, (row, window) =>
            row.HasIncompleteChecklistForAttention && row.ValidToDate <= window.HighSeverityDate),
        (DashboardPriorityKind.RevisionActive, (row, _) => row.IsActiveRevisionWork),
        (DashboardPriorityKind.RevisionNotStarted, (_, _) => true)
    ];

    /// <summary>
    /// Index of the incomplete-checklist predicate. Ranks at or below it can require attention when
    /// near expiry, so reordering Kinds moves this threshold.
    /// </summary>
    public static readonly int FollowUpRank = Array.FindIndex(
        Kinds,
        kind => kind.Kind == DashboardPriorityKind.RevisionChecklistIncomplete);

    /// <summary>Classifies a revision row with its attention reason.</summary>
    public static RevisionUrgency Classify(RevisionRow row, RevisionUrgencyWindow window)
    {
        // The last predicate always matches, so rank is never -1 and the indexing below stays in
        // range.
        var rank = Array.FindIndex(Kinds, kind => kind.Matches(row, window));
        var kind = Kinds[rank].Kind;
        // Overdue checklist work and expired revisions need attention whatever their date.
        var mostSevereChecklistState = kind is DashboardPriorityKind.RevisionChecklistOverdue or DashboardPriorityKind.RevisionExpired;
        // Other kinds up to the follow-up rank need attention only when ValidToDate is on or
        // before HighSeverityDate. A null ValidToDate makes the lifted comparison false, so such
        // rows never qualify this way.
        var requiresAttention = mostSevereChecklistState
            || (rank <= FollowUpRank && row.ValidToDate <= window.HighSeverityDate);
        return new(kind, rank, requiresAttention);
    }

    /// <summary>
    /// Classifies rows and orders them so revisions requiring attention come first.
    /// </summary>
    public static IEnumerable<(RevisionRow Row, RevisionUrgency Urgency)> OrderByUrgency(
        IEnumerable<RevisionRow> rows,
        RevisionUrgencyWindow window)
        => from row in rows
           let urgency = Classify(row, window)
           orderby urgency.RequiresAttention descending,
               urgency.Rank,
               urgency.DueDate(row) ?? row.ValidToDate ?? DateTime.MaxValue,
               row.ApprovalTypeCode,
               row.Number,
               row.Id
           select (row, urgency);

    // Only overdue checklist work has its own due date: the first overdue task's.
    public DateTime? DueDate(RevisionRow row)
        => Kind is DashboardPriorityKind.RevisionChecklistOverdue ? row.FirstOverdueTaskDueDate : null;
}
