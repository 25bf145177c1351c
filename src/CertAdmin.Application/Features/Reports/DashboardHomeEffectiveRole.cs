/*
 * Defines the dashboard home's effective roles, checklist attention states and navigation
 * destination keys, all written to JSON as strings.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Reports;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DashboardHomeEffectiveRole
{
    /// <summary>
    /// Each member carries its wire name twice: JsonStringEnumMemberName is read by
    /// System.Text.Json, and EnumMember is read by serializers that use data-contract attributes.
    /// The two values must stay equal, or the serializers will disagree.
    /// </summary>
    [EnumMember(Value = "Administrator")]
    [JsonStringEnumMemberName("Administrator")]
    Administrator,

    /// <summary>
    /// Here the wire name differs from the C# name, so JSON carries "SIC-medarbeider" and not
    /// "SicMedarbeider". Clients must match the attribute value.
    /// </summary>
    [EnumMember(Value = "SIC-medarbeider")]
    [JsonStringEnumMemberName("SIC-medarbeider")]
    SicMedarbeider,

    [EnumMember(Value = "Prosjektleder")]
    [JsonStringEnumMemberName("Prosjektleder")]
    Prosjektleder,

    [EnumMember(Value = "Forskningsleder")]
    [JsonStringEnumMemberName("Forskningsleder")]
    Forskningsleder,

    [EnumMember(Value = "Personsertifisering")]
    [JsonStringEnumMemberName("Personsertifisering")]
    Personsertifisering
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DashboardHomeChecklistAttentionState
{
    /// <summary>
    /// Attention states use lower snake_case wire names; for example, WaitingForHolder is written
    /// as "waiting_for_holder".
    /// </summary>
    [EnumMember(Value = "overdue")]
    [JsonStringEnumMemberName("overdue")]
    Overdue,

    [EnumMember(Value = "waiting_for_holder")]
    [JsonStringEnumMemberName("waiting_for_holder")]
    WaitingForHolder,

    [EnumMember(Value = "project_leader_action")]
    [JsonStringEnumMemberName("project_leader_action")]
    ProjectLeaderAction,

    [EnumMember(Value = "internal_work")]
    [JsonStringEnumMemberName("internal_work")]
    InternalWork,

    [EnumMember(Value = "completed")]
    [JsonStringEnumMemberName("completed")]
    Completed
}

/// <summary>
/// These members have no name attributes, so each key is written under its C# name, such as
/// "ApprovalsDetails", and renaming a member changes the JSON.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DashboardDestinationKey
{
    DashboardHome,
    AdminDiagnosticsIntegrity,
    AdminDiagnosticsIntegrityIssue,
    ReportsRenewalPending,
    ReportsContractPending,
    FollowUpsList,
    ProjectsList,
    ApprovalsList,
    ApprovalsDetails,
    ApprovalsPersonDetails,
    ApprovalsPeopleList,
    AdminEmployeesList,
    RevisionPortfolio,
    RevisionChecklist,
    ApplicationsList,
    ApplicationDetails
}
