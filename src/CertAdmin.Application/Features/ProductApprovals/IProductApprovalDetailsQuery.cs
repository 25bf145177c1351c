/*
 * Loads one product approval's details by id as a ProductApprovalDto.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalDetailsQuery
{
    Task<ProductApprovalDto> GetProductApprovalAsync(int id, CancellationToken cancellationToken);
}
