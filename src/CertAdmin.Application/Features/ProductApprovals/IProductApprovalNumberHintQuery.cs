/*
 * Returns a next-number hint for an approval type as a string. Allocation is a separate contract.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalNumberHintQuery
{
    Task<string> GetNextProductApprovalNumberHintAsync(ApprovalTypeId approvalTypeId,
        CancellationToken cancellationToken);
}
