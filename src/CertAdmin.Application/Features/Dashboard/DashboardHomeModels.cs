using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Dashboard;

/// <summary>
/// Represents query-optimized data for the Head of Research dashboard home.
/// </summary>
/// <param name="ProjectLeaders">Project leader summaries used by filters.</param>
/// <param name="RevisionRows">Revision summary rows.</param>
/// <param name="ApplicationRows">Certification-only renewal and contract rows.</param>
public sealed record HeadOfResearchDashboardHomeData(
    List<HeadOfResearchProjectLeaderRow> ProjectLeaders,
    List<HeadOfResearchRevisionRow> RevisionRows,
    List<DashboardPriorityApplicationRow> ApplicationRows);

/// <summary>
/// Represents query-optimized data for the Project Leader dashboard home.
/// </summary>
/// <param name="RelevantRevisionRows">Relevant revision summary rows.</param>
/// <param name="ControlProjectApprovalCount">Count of control project approvals.</param>
/// <param name="PreparationApprovalCount">Count of preparation approvals.</param>
/// <param name="WaitingRenewalResponseCount">Count of revision renewals waiting for receipt.</param>
/// <param name="SurveillanceFollowUpCount">Count of certificate surveillance follow-up approvals.</param>
/// <param name="ApplicationRows">Certification-only renewal and contract rows.</param>
public sealed record ProjectLeaderDashboardHomeData(
    List<ProjectLeaderRevisionRow> RelevantRevisionRows,
    int ControlProjectApprovalCount,
    int PreparationApprovalCount,
    int WaitingRenewalResponseCount,
    int SurveillanceFollowUpCount,
    List<DashboardPriorityApplicationRow> ApplicationRows);

/// <summary>
/// Represents project leader options for Head of Research filters.
/// </summary>
public sealed class HeadOfResearchProjectLeaderRow
{
    /// <summary>Gets or sets the project leader user ID.</summary>
    public int Id { get; set; }

    /// <summary>Gets or sets the project leader name.</summary>
    public string Name { get; set; } = string.Empty;
}

/// <summary>
/// Represents revision approval data for a dashboard row.
/// </summary>
public sealed class HeadOfResearchRevisionApprovalRow
{
    /// <summary>Gets or sets the approval ID.</summary>
    public int Id { get; set; }

    /// <summary>Gets or sets the approval type code.</summary>
    public string? ApprovalTypeCode { get; set; }

    /// <summary>Gets or sets the approval number.</summary>
    public string Number { get; set; } = string.Empty;

    /// <summary>Gets or sets the approval display name.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>Gets or sets the holder name.</summary>
    public string? HolderName { get; set; }

    /// <summary>Gets or sets the expiry date.</summary>
    public DateTime? ValidToDate { get; set; }

    /// <summary>Gets or sets the renewal intent.</summary>
    public RenewalIntent? RenewalIntent { get; set; }

    /// <summary>Gets or sets the renewal sent date.</summary>
    public DateTime? RenewalSentDate { get; set; }

    /// <summary>Gets or sets the renewal received date.</summary>
    public DateTime? RenewalRecvDate { get; set; }

    /// <summary>Gets or sets the revision officer ID.</summary>
    public int? RevisionOfficerId { get; set; }

    /// <summary>Gets or sets the revision officer name.</summary>
    public string? RevisionOfficerName { get; set; }

    /// <summary>Gets or sets the quality assurer ID.</summary>
    public int? QualityAssurerId { get; set; }

    /// <summary>Gets or sets the quality assurer name.</summary>
    public string? QualityAssurerName { get; set; }

    /// <summary>Gets or sets a value indicating whether the approval is under revision.</summary>
    public bool UnderRevision { get; set; }
}

/// <summary>
/// Represents immutable revision dashboard data for a Head of Research.
/// </summary>
public sealed class HeadOfResearchRevisionRow
{
    /// <summary>
    /// May be null when the approval has no checklist summary; every checklist-derived property
    /// then falls back to false or 0 rather than throwing.
    /// </summary>
    private readonly RevisionChecklistSummaryRow? _checklistSummary;

    /// <summary>
    /// Initializes a new instance of the <see cref="HeadOfResearchRevisionRow"/> class.
    /// </summary>
    /// <param name="approval">The approval row data.</param>
    /// <param name="checklistSummary">The optional checklist summary data.</param>
    public HeadOfResearchRevisionRow(HeadOfResearchRevisionApprovalRow approval, RevisionChecklistSummaryRow? checklistSummary)
    {
        // Values are copied once from the mutable approval row, so later changes to that row do
        // not show up in this one.
        Id = approval.Id;
        ApprovalTypeCode = approval.ApprovalTypeCode;
        Number = approval.Number;
        Name = approval.Name;
        HolderName = approval.HolderName;
        ValidToDate = approval.ValidToDate;
        RenewalIntent = approval.RenewalIntent;
        RenewalSentDate = approval.RenewalSentDate;
        RenewalRecvDate = approval.RenewalRecvDate;
        RevisionOfficerId = approval.RevisionOfficerId;
        RevisionOfficerName = approval.RevisionOfficerName;
        QualityAssurerId = approval.QualityAssurerId;
        QualityAssurerName = approval.QualityAssurerName;
        UnderRevision = approval.UnderRevision;
        // Only the summary reference is kept. The checklist properties read from it on each access
        // instead of caching values.
        _checklistSummary = checklistSummary;
    }

    /// <summary>Gets the approval ID.</summary>
    public int Id { get; }

    /// <summary>Gets the approval type code.</summary>
    public string? ApprovalTypeCode { get; }

    /// <summary>Gets the approval number.</summary>
    public string Number { get; }

    /// <summary>Gets the approval display name.</summary>
    public string Name { get; }

    /// <summary>Gets the holder name.</summary>
    public string? HolderName { get; }

    /// <summary>Gets the expiry date.</summary>
    public DateTime? ValidToDate { get; }

    /// <summary>Gets the renewal intent.</summary>
    public RenewalIntent? RenewalIntent { get; }

    /// <summary>Gets the renewal sent date.</summary>
    public DateTime? RenewalSentDate { get; }

    /// <summary>Gets the renewal received date.</summary>
    public DateTime? RenewalRecvDate { get; }

    /// <summary>Gets the revision officer ID.</summary>
    public int? RevisionOfficerId { get; }

    /// <summary>Gets the revision officer name.</summary>
    public string? RevisionOfficerName { get; }

    /// <summary>Gets the quality assurer ID.</summary>
    public int? QualityAssurerId { get; }

    /// <summary>Gets the quality assurer name.</summary>
    public string? QualityAssurerName { get; }

    /// <summary>Gets a value indicating whether the approval is under revision.</summary>
    public bool UnderRevision { get; }

    /// <summary>Gets a value indicating whether the active revision checklist exists.</summary>
    public bool HasActiveChecklist => _checklistSummary?.RevisionChecklistId is not null;

    /// <summary>Gets the active checklist task count.</summary>
    public int TotalChecklistTasks => _checklistSummary?.TotalTasks ?? 0;

    /// <summary>Gets the active checklist completed task count.</summary>
    public int CompletedChecklistTasks => _checklistSummary?.CompletedTasks ?? 0;

    /// <summary>Gets the active checklist incomplete task count.</summary>
    public int IncompleteChecklistTasks => _checklistSummary?.IncompleteTasks ?? 0;

    /// <summary>Gets the active checklist overdue task count.</summary>
    public int OverdueChecklistTasks => _checklistSummary?.OverdueTasks ?? 0;

    /// <summary>Gets the first overdue task due date.</summary>
    public DateTime? FirstOverdueTaskDueDate => _checklistSummary?.FirstOverdueTaskDueDate;

    /// <summary>Gets a value indicating whether the checklist is complete.</summary>
    public bool IsChecklistCompleted => _checklistSummary?.CompletedAt is not null;

    /// <summary>Gets a value indicating whether the checklist still has incomplete tasks.</summary>
    public bool HasIncompleteChecklist => HasActiveChecklist && TotalChecklistTasks > CompletedChecklistTasks;

    /// <summary>Gets a value indicating whether incomplete checklist work should affect attention lists.</summary>
    public bool HasIncompleteChecklistForAttention => HasIncompleteChecklist && !IsChecklistCompleted;

    /// <summary>Gets incomplete checklist tasks when the checklist itself is still in progress.</summary>
    public int OpenChecklistTasksForAttention => IsChecklistCompleted ? 0 : IncompleteChecklistTasks;

    /// <summary>Gets overdue checklist tasks when the checklist itself is still in progress.</summary>
    public int OverdueChecklistTasksForAttention => IsChecklistCompleted ? 0 : OverdueChecklistTasks;

    /// <summary>Gets a value indicating whether revision work is still active.</summary>
    public bool IsActiveRevisionWork => UnderRevision || (HasActiveChecklist && !IsChecklistCompleted);

    /// <summary>Gets a value indicating whether renewal is waiting for a reply.</summary>
    public bool IsWaitingForReply => RenewalSentDate is not null && RenewalRecvDate is null;

    /// <summary>Gets the user-facing display name.</summary>
    public string Title => $"{ApprovalTypeCode ?? string.Empty} {Number} {Name}".Trim();

    /// <summary>
    /// Determines whether a revision row needs immediate Head of Research attention.
    /// </summary>
    /// <param name="today">The current local date.</param>
    /// <param name="highSeverityDate">The highest urgency expiry date.</param>
    /// <param name="followUpWindowEnd">The normal Head of Research follow-up window end date.</param>
    /// <returns><see langword="true"/> when the row should be shown in urgent worklists.</returns>
    public bool RequiresImmediateAttention(DateTime today, DateTime highSeverityDate, DateTime followUpWindowEnd)
    {
        // Any single condition makes the row urgent. Overdue tasks count only while the checklist
        // is not marked completed, and a near-expiry date alone is not enough: it must also have
        // unfinished checklist work. For example, with highSeverityDate 30 days after today, an
        // approval valid for 20 more days is urgent only if its checklist still has open tasks.
        return OverdueChecklistTasksForAttention > 0
               || IsExpired(today)
               || IsMissingTeam(today, followUpWindowEnd)
               || IsWaitingForReply
               || (ValidToDate is not null
                   && ValidToDate.Value <= highSeverityDate
                   && HasIncompleteChecklistForAttention);
    }

    /// <summary>
    /// Determines whether a revision row is relevant to the Head of Research control projects page.
    /// </summary>
    /// <param name="today">The current local date.</param>
    /// <param name="followUpWindowEnd">The normal Head of Research follow-up window end date.</param>
    /// <returns><see langword="true"/> when the row has due, expired, renewal, or active revision relevance.</returns>
    public bool IsRelevant(DateTime today, DateTime followUpWindowEnd)
    {
        // The due window starts at today, so already-expired approvals need their own IsExpired
        // check to stay relevant. Under-revision rows are relevant even with no expiry date.
        return IsDueWithinRevisionPortfolioFollowUpWindow(today, followUpWindowEnd)
               || IsExpired(today)
               || IsWaitingForReply
               || UnderRevision
               || HasIncompleteChecklistForAttention;
    }

    /// <summary>
    /// Determines whether a due or waiting approval lacks a revision officer or quality assurer.
    /// </summary>
    /// <param name="today">The current local date.</param>
    /// <param name="followUpWindowEnd">The normal Head of Research follow-up window end date.</param>
    /// <returns><see langword="true"/> when a due or waiting approval has an incomplete revision team.</returns>
    public bool IsMissingTeam(DateTime today, DateTime followUpWindowEnd)
    {
        // An approval that expired before today and is not waiting for a reply is never reported
        // as missing a team, because the due window excludes past dates. Lacking either the
        // revision officer or the quality assurer is enough.
        return (IsDueWithinRevisionPortfolioFollowUpWindow(today, followUpWindowEnd) || IsWaitingForReply)
               && (RevisionOfficerId is null || QualityAssurerId is null);
    }

    /// <summary>
    /// Determines whether the approval has passed its expiry date.
    /// </summary>
    /// <param name="today">The current local date.</param>
    /// <returns><see langword="true"/> when expired.</returns>
    public bool IsExpired(DateTime today) => ValidToDate is not null && ValidToDate.Value < today;

    /// <summary>
    /// Both ends are inclusive and the comparisons include the time of day, so callers should pass
    /// date-only values. With today as day 0 and followUpWindowEnd as day 90, approvals valid to
    /// day 0 or day 90 are due, while one valid to day -1 is expired instead.
    /// </summary>
    private bool IsDueWithinRevisionPortfolioFollowUpWindow(DateTime today, DateTime followUpWindowEnd)
    {
        // A null expiry date is never due. IsExpired uses a strict less-than, so an approval
        // expiring today counts as due, not expired, and the two checks never overlap.
        return ValidToDate is not null
               && ValidToDate.Value >= today
               && ValidToDate.Value <= followUpWindowEnd;
    }
}

/// <summary>
/// Represents consolidated dashboard urgency configuration.
/// </summary>
public sealed class DashboardHomeOptions
{
    /// <summary>Gets or sets renewal-pending cutoff days.</summary>
    public int RenewalPendingCutoffDays { get; set; } = 14;

    /// <summary>Gets or sets contract-pending cutoff days.</summary>
    public int ContractPendingCutoffDays { get; set; } = 14;

    /// <summary>Gets or sets expiring-soon window days.</summary>
    public int SicExpiringWindowDays { get; set; } = 30;

    /// <summary>Gets or sets approval portfolio watch-list window days.</summary>
    public int PortfolioExpiringWindowDays { get; set; } = 90;

    /// <summary>Gets or sets high-severity window days.</summary>
    public int HighSeverityWindowDays { get; set; } = 30;

    /// <summary>Gets or sets the maximum number of rows shown in the Integrity issues priority list.</summary>
    public int IntegrityPriorityLimit { get; set; } = 20;

    /// <summary>Gets or sets the maximum number of Project Leader follow-up items shown in the priority list.</summary>
    public int ProjectLeaderFollowUpPriorityLimit { get; set; } = 12;

    /// <summary>Gets or sets the maximum number of Project Leader approvals shown in the priority list.</summary>
    public int ProjectLeaderExpiryPriorityLimit { get; set; } = 12;

    /// <summary>Gets or sets the maximum number of Head of Research approvals shown in the expiry priority list.</summary>
    public int HeadOfResearchExpiryPriorityLimit { get; set; } = 12;

    /// <summary>Gets or sets the maximum number of Head of Research renewal items shown in the expiry priority list.</summary>
    public int HeadOfResearchRenewalPriorityLimit { get; set; } = 12;

    /// <summary>Gets or sets maximum priority list items.</summary>
    public int PriorityListMaxItems { get; set; } = 20;
}

/// <summary>
/// Validates dashboard configuration to fail fast on invalid settings.
/// </summary>
public sealed class DashboardHomeOptionsValidator : IValidateOptions<DashboardHomeOptions>
{
    /// <inheritdoc />
    public ValidateOptionsResult Validate(string? name, DashboardHomeOptions options)
    {
        // All failures are collected rather than stopping at the first one, so a single validation
        // run reports every invalid setting together.
        var failures = new List<string>();

        // Each setting is checked on its own. A zero or negative window or limit is rejected even
        // when the other settings are valid.
        ValidatePositive(options.RenewalPendingCutoffDays, nameof(options.RenewalPendingCutoffDays), failures);
        ValidatePositive(options.ContractPendingCutoffDays, nameof(options.ContractPendingCutoffDays), failures);
        ValidatePositive(options.SicExpiringWindowDays, nameof(options.SicExpiringWindowDays), failures);
        ValidatePositive(options.PortfolioExpiringWindowDays, nameof(options.PortfolioExpiringWindowDays), failures);
        ValidatePositive(options.HighSeverityWindowDays, nameof(options.HighSeverityWindowDays), failures);
        ValidatePositive(options.IntegrityPriorityLimit, nameof(options.IntegrityPriorityLimit), failures);
        ValidatePositive(options.ProjectLeaderFollowUpPriorityLimit, nameof(options.ProjectLeaderFollowUpPriorityLimit), failures);
        ValidatePositive(options.ProjectLeaderExpiryPriorityLimit, nameof(options.ProjectLeaderExpiryPriorityLimit), failures);
        ValidatePositive(options.HeadOfResearchExpiryPriorityLimit, nameof(options.HeadOfResearchExpiryPriorityLimit), failures);
        ValidatePositive(options.HeadOfResearchRenewalPriorityLimit, nameof(options.HeadOfResearchRenewalPriorityLimit), failures);
        ValidatePositive(options.PriorityListMaxItems, nameof(options.PriorityListMaxItems), failures);

        // The high-severity window must fit inside the portfolio watch window, and equal values
        // are allowed. The defaults of 30 and 90 pass. Setting 120 against 90 fails, even though
        // both are positive.
        if (options.HighSeverityWindowDays > options.PortfolioExpiringWindowDays)
        {
            failures.Add(
                $"{nameof(options.HighSeverityWindowDays)} must be <= {nameof(options.PortfolioExpiringWindowDays)}");
        }

        // Fail is returned with every collected message. Success is returned only when no check
        // added a failure.
        return failures.Count > 0
            ? ValidateOptionsResult.Fail(failures)
            : ValidateOptionsResult.Success;
    }

    /// <summary>
    /// This adds to the shared list instead of returning a result, so the caller can collect
    /// failures from many properties in one pass.
    /// </summary>
    private static void ValidatePositive(int value, string propertyName, List<string> failures)
    {
        // Zero is rejected along with negative values, because zero days or zero list items would
        // leave a window or priority list permanently empty.
        if (value <= 0)
            failures.Add($"{propertyName} must be greater than 0");
    }
}

/// <summary>
/// Represents Integrity issue counts in the dashboard summary.
/// </summary>
/// <param name="IssueType">The machine-stable issue type key.</param>
/// <param name="DisplayName">The short user-facing issue name.</param>
/// <param name="Description">The explanation of the issue rule.</param>
/// <param name="Severity">The issue severity value.</param>
/// <param name="Count">Issue count.</param>
public sealed record DashboardIntegrityIssueSummary(
    string IssueType,
    string DisplayName,
    string Description,
    string Severity,
    int Count);
