/*
 * Read-only lookups for a revision portfolio update: approval facts by id, nullable
 * head-of-research ids, and managed control project ids.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public sealed record UpdateProductApprovalRevisionPortfolioFacts(
    IReadOnlyDictionary<int, ProductApprovalRevisionPortfolioApprovalFact> ApprovalsById,
    IReadOnlyDictionary<int, int?> ProjectLeaderHeadOfResearchIds,
    IReadOnlySet<int> ManagedControlProjectIds);
