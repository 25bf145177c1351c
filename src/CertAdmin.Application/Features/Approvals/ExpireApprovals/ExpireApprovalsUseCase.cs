using CertAdmin.Application.Features.ProductApprovals;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Approvals.ExpireApprovals;

/// <summary>
/// The approval status that expired approvals get. The code names no status id, so the caller configures it.
/// </summary>
public sealed class ExpireApprovalsOptions
{
    public int ExpiredApprovalStatusId { get; set; }
}

/// <summary>
/// Sets the product approvals that have expired by today to the expired status.
/// </summary>
public sealed class ExpireApprovalsUseCase(
    IProductApprovalExpiryRepository repository,
    IOptions<ExpireApprovalsOptions> options,
    TimeProvider timeProvider)
{
    /// <summary>Expires the eligible approvals; gives how many changed.</summary>
    public async Task<int> ExecuteAsync(CancellationToken cancellationToken)
    {
        var expiredStatusId = options.Value.ExpiredApprovalStatusId;
        if (expiredStatusId <= 0)
        {
            throw new InvalidOperationException("ExpireApprovalsOptions.ExpiredApprovalStatusId is not configured.");
        }

        var eligibleIds = await repository.GetEligibleApprovalIdsAsync(timeProvider.GetLocalNow().Date, cancellationToken);
        return eligibleIds.Count == 0
            ? 0
            : await repository.SetApprovalStatusesAsync(eligibleIds, expiredStatusId, cancellationToken);
    }
}
