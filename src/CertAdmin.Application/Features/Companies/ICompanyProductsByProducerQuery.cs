/*
 * Declares one read of the products of a company as producer, returning a mutable list of DTOs.
 */
namespace CertAdmin.Application.Features.Companies;

public interface ICompanyProductsByProducerQuery
{
    Task<List<ProductForProducerDto>> GetProductsByProducerAsync(int companyId, CancellationToken cancellationToken = default);
}
