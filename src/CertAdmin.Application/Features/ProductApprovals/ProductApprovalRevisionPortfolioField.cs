/*
 * Declares the outcomes of a revision portfolio approval access lookup and the portfolio fields a
 * request can name. Only the field enum has a string converter, so by default the status enum is
 * written to JSON as a number.
 */
using System.Text.Json.Serialization;
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

public enum RevisionPortfolioApprovalAccessStatus
{
    Accessible,
    Missing,
    Inaccessible
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProductApprovalRevisionPortfolioField
{
    RenewalSentDate,
    RenewalRecvDate,
    RenewalIntent,
    RevisionPortfolioComment,
    RevisionOfficerId,
    HeadOfResearchId,
    QualityAssurerId
}
