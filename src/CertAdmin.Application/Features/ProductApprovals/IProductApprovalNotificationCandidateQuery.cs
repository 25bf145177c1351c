/*
 * Picks approvals for notifications by approval type and expiration date. GetExpired returns
 * expired ones, and GetUnderRevisionExpiring returns those under revision that are expiring, both
 * as full DTOs.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalNotificationCandidateQuery
{
    Task<List<ProductApprovalDto>> GetExpired(DateTime expirationDate, ApprovalTypeId approvalTypeId,
        CancellationToken cancellationToken = default);

    Task<List<ProductApprovalDto>> GetUnderRevisionExpiring(DateTime expirationDate, ApprovalTypeId approvalTypeId,
        CancellationToken cancellationToken = default);
}
