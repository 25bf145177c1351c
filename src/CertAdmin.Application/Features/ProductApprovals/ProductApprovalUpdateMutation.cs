/*
 * Update outcome: the updated approval id plus the duplicate approval ids propagated to.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public sealed record ProductApprovalUpdateMutation(
    int UpdatedApprovalId,
    IReadOnlyCollection<int> PropagatedDuplicateApprovalIds);
