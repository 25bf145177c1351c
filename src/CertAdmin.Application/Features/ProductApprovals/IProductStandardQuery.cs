/*
 * Reads product standards, either all of them or one by id, as ProductStandardDto.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductStandardQuery
{
    Task<List<ProductStandardDto>> GetProductStandardsAsync(CancellationToken cancellationToken);
    Task<ProductStandardDto> GetProductStandardAsync(int id, CancellationToken cancellationToken);
}
