/*
 * Immutable positional record with value equality, holding a product approval's revision routing,
 * assigned roles, status and revocation details; nullable members may be unset.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public sealed record ProductApprovalRevisionPortfolioApprovalFact(
    int Id,
    int? HeadOfResearchId,
    RevisionPortfolioRoutingMode RevisionPortfolioRoutingMode,
    int? RevisionOfficerId,
    int? QualityAssurerId,
    int? ControlProjectId,
    int ApprovalStatusId,
    DateTime? RevocedDate,
    bool UnderRevision,
    RenewalIntent? RenewalIntent);
