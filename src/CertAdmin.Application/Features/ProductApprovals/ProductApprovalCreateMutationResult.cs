/*
 * Bundles a created ProductApprovalDto with its integer ApprovalId in one immutable record.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public sealed record ProductApprovalCreateMutationResult(
    ProductApprovalDto ProductApproval,
    int ApprovalId);
