/*
 * Gives the dashboard home outcome, written in JSON as "ok" or "no_dashboard_role" rather than the
 * C# member names.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Reports;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DashboardHomeState
{
    [EnumMember(Value = "ok")]
    [JsonStringEnumMemberName("ok")]
    Ok,

    [EnumMember(Value = "no_dashboard_role")]
    [JsonStringEnumMemberName("no_dashboard_role")]
    NoDashboardRole
}
