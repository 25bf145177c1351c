/*
 * Lists the coverages for one approval, by approval id.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IApprovalCoverageQuery
{
    Task<List<ApprovalCoverageDto>> GetCoveragesAsync(int approvalId, CancellationToken cancellationToken);
}
