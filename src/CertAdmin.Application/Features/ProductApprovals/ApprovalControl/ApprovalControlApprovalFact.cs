/*
 * Immutable snapshot of one approval's role ids, revision routing mode and reason, direct-assignee
 * flag, status id and revocation date.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals.ApprovalControl;

public sealed record ApprovalControlApprovalFact(
    int Id,
    int? HeadOfResearchId,
    RevisionPortfolioRoutingMode RevisionPortfolioRoutingMode,
    string? RevisionPortfolioRoutingReason,
    int? RevisionOfficerId,
    int? QualityAssurerId,
    int? ControlProjectManagerId,
    bool HasActiveDirectAssignee,
    int ApprovalStatusId,
    DateTime? RevocedDate);
