/*
 * Immutable row pairing one of two timeline kinds with a date and revision count.
 */
namespace CertAdmin.Application.Features.Dashboard;

public enum ProjectLeaderTimelineAggregateKind
{
    WaitingRenewalResponse,
    SurveillanceFollowUp
}

public sealed record ProjectLeaderTimelineAggregateRow(
    ProjectLeaderTimelineAggregateKind Kind,
    DateTime Date,
    int RevisionCount);
