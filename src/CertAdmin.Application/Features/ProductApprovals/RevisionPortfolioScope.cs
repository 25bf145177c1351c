/*
 * Names the revision portfolio views a query can be scoped to. JSON carries each view by member
 * name.
 */
using System.Text.Json.Serialization;
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum RevisionPortfolioScope
{
    MonthlyFollowUp,
    DueNext12Months,
    WaitingForReply,
    MissingTeam,
    Expired,
    All,
    CurrentMonth
}
