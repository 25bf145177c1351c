/*
 * Lists the duplicates for one approval, by approval id.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IApprovalDuplicateQuery
{
    Task<List<ApprovalDuplicateDto>> GetDuplicatesAsync(int approvalId, CancellationToken cancellationToken);
}
