/*
 * Declares the asynchronous, cancellable read contract that turns ProductApprovalParams filters
 * into a list of ProductApprovalListDto rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CertAdmin.Application.Features.ProductApprovals
{
    public interface IProductApprovalListQuery
    {
        Task<List<ProductApprovalListDto>> GetProductApprovalsAsync(
            ProductApprovalParams parameters,
            CancellationToken cancellationToken);
    }
}
