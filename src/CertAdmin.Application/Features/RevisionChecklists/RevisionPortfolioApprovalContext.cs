/*
 * Carries an approval's type, optional head-of-research and revision-officer ids, and its revision
 * portfolio routing mode.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.RevisionChecklists;

public sealed record RevisionPortfolioApprovalContext(
    int ApprovalId,
    ApprovalTypeId ApprovalTypeId,
    int? HeadOfResearchId,
    int? RevisionOfficerId,
    RevisionPortfolioRoutingMode RevisionPortfolioRoutingMode);
