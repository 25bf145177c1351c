using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Reports;

/// <summary>
/// Kinds of work the cross-team priority list understands. The stable wire values let clients
/// select icons without parsing translated strings.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DashboardPriorityKind
{
    /// <summary>An approval's active period will expire soon and renewal may still be needed.</summary>
    [EnumMember(Value = "approval-expiry")]
    [JsonStringEnumMemberName("approval-expiry")]
    ApprovalExpiry,
    /// <summary>
    /// These strings are the client contract for icons. The EnumMember and JsonStringEnumMemberName
    /// values must match, or the two serializers emit different values.
    /// </summary>
    [EnumMember(Value = "application-assigned")]
    [JsonStringEnumMemberName("application-assigned")]
    ApplicationAssigned,
    [EnumMember(Value = "application-pending")]
    [JsonStringEnumMemberName("application-pending")]
    ApplicationPending,
    [EnumMember(Value = "integrity-issue")]
    [JsonStringEnumMemberName("integrity-issue")]
    IntegrityIssue,
    /// <summary>
    /// Overdue and incomplete are separate kinds so clients can show each with its own icon.
    /// </summary>
    [EnumMember(Value = "revision-checklist-overdue")]
    [JsonStringEnumMemberName("revision-checklist-overdue")]
    RevisionChecklistOverdue,
    [EnumMember(Value = "revision-checklist-incomplete")]
    [JsonStringEnumMemberName("revision-checklist-incomplete")]
    RevisionChecklistIncomplete,
    [EnumMember(Value = "revision-waiting-response")]
    [JsonStringEnumMemberName("revision-waiting-response")]
    RevisionWaitingResponse,
    [EnumMember(Value = "revision-active")]
    [JsonStringEnumMemberName("revision-active")]
    RevisionActive,
    /// <summary>
    /// Adding a member creates a new wire value that existing clients may not map to an icon.
    /// </summary>
    [EnumMember(Value = "revision-not-started")]
    [JsonStringEnumMemberName("revision-not-started")]
    RevisionNotStarted,
    /// <summary>
    /// This string differs from DashboardKpiId's missing-revision-team. Unifying them would change
    /// what clients receive.
    /// </summary>
    [EnumMember(Value = "revision-team-missing")]
    [JsonStringEnumMemberName("revision-team-missing")]
    RevisionTeamMissing,
    [EnumMember(Value = "revision-expired")]
    [JsonStringEnumMemberName("revision-expired")]
    RevisionExpired
}
