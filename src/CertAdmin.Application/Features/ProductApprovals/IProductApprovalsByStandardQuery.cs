/*
 * Lists the product approvals that reference one product standard id.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalsByStandardQuery
{
    Task<List<ProductApprovalListDto>> GetProductApprovalsByStandardAsync(int productStandardId,
        CancellationToken cancellationToken);
}
