/*
 * Lists the revision sub-states the server can filter the project leader dashboard by, written as
 * camelCase strings such as "waitingForReply".
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Reports;

/// <summary>
/// Server-supported sub-state filters for the project leader revision dashboard.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DashboardRevisionWorkflowFilter
{
    /// <summary>
    /// Declaration order sets the numbers, making All 0 and the default; the converter also accepts
    /// integers, so reordering changes what numeric input means.
    /// </summary>
    [EnumMember(Value = "all")]
    [JsonStringEnumMemberName("all")]
    All,
    [EnumMember(Value = "waitingForReply")]
    [JsonStringEnumMemberName("waitingForReply")]
    WaitingForReply,
    [EnumMember(Value = "missingTeam")]
    [JsonStringEnumMemberName("missingTeam")]
    MissingTeam,
    [EnumMember(Value = "expired")]
    [JsonStringEnumMemberName("expired")]
    Expired,
    [EnumMember(Value = "overdueTasks")]
    [JsonStringEnumMemberName("overdueTasks")]
    OverdueTasks
}
