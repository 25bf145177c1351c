/*
 * Names the dashboard KPIs with fixed kebab-case wire values, so JSON carries "renewal-pending"
 * rather than the member name RenewalPending.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Reports;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DashboardKpiId
{
    /// <summary>
    /// Each member carries the same string twice: EnumMember for serializers that read it and
    /// JsonStringEnumMemberName for System.Text.Json, so both attributes must change together.
    /// </summary>
    [EnumMember(Value = "renewal-pending")]
    [JsonStringEnumMemberName("renewal-pending")]
    RenewalPending,
    [EnumMember(Value = "contract-pending")]
    [JsonStringEnumMemberName("contract-pending")]
    ContractPending,
    [EnumMember(Value = "missing-revision-team")]
    [JsonStringEnumMemberName("missing-revision-team")]
    MissingRevisionTeam,
    [EnumMember(Value = "overdue-checklist-tasks")]
    [JsonStringEnumMemberName("overdue-checklist-tasks")]
    OverdueChecklistTasks
}
