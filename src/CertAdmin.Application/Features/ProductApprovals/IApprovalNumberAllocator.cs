/*
 * Returns the next product approval number for an approval type, as a string.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IApprovalNumberAllocator
{
    Task<string> AllocateNextProductApprovalNumberAsync(ApprovalTypeId approvalTypeId, CancellationToken cancellationToken);
}
