/*
 * Looks up one product approval by id through the injected details query and wraps the outcome in
 * a Result.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ProductApprovals;

public sealed class ProductApprovalDetailsService
{
    private readonly IProductApprovalDetailsQuery detailsQuery;

    public ProductApprovalDetailsService(IProductApprovalDetailsQuery detailsQuery)
    {
        this.detailsQuery = detailsQuery;
    }

    public async Task<Result<ProductApprovalDto>> GetProductApprovalAsync(int id, CancellationToken cancellationToken = default)
    {
        var product = await detailsQuery.GetProductApprovalAsync(id, cancellationToken);
        // A null from the query becomes a not-found result with a fixed message, so callers never
        // receive a null DTO.
        return product is not null
            ? Result.Success(product)
            : Result.NotFound<ProductApprovalDto>("The requested resource was not found.");
    }
}
