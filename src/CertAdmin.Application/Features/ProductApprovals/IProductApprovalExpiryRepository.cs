/*
 * Supports expiring approvals. GetEligibleApprovalIdsAsync finds ids for an expiration date, and
 * SetApprovalStatusesAsync applies one status id to many ids and returns an int.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalExpiryRepository
{
    Task<IReadOnlyList<int>> GetEligibleApprovalIdsAsync(DateTime expirationDate,
        CancellationToken cancellationToken = default);

    Task<int> SetApprovalStatusesAsync(
        IReadOnlyCollection<int> ids,
        int statusId,
        CancellationToken cancellationToken = default);
}
