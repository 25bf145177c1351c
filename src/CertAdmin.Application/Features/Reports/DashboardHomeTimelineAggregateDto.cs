/*
 * A timeline aggregate for JSON, whose kind is written as a camel-case string instead of a number.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Reports;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DashboardHomeTimelineAggregateKind
{
    /// <summary>
    /// Both attributes give the same name, so System.Text.Json and data-contract serializers agree.
    /// </summary>
    [System.Runtime.Serialization.EnumMember(Value = "waitingRenewalResponse")]
    [JsonStringEnumMemberName("waitingRenewalResponse")]
    WaitingRenewalResponse,
    [System.Runtime.Serialization.EnumMember(Value = "surveillanceFollowUp")]
    [JsonStringEnumMemberName("surveillanceFollowUp")]
    SurveillanceFollowUp
}

public class DashboardHomeTimelineAggregateDto
{
    public DashboardHomeTimelineAggregateKind Kind { get; set; }
    public DateTime Date { get; set; }
    public int RevisionCount { get; set; }
    /// <summary>
    /// Starts as a new instance, so it is non-null unless set to null.
    /// </summary>
    public DashboardDestinationDto Destination { get; set; } = new();
}
