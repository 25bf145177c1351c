/*
 * Returns category summaries for a list of product group ids.
 */
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.ProductGroups;

public interface IProductGroupCategorySummaryQuery
{
    Task<List<ProductGroupCategorySummaryDto>> GetProductGroupsCategorySummaryAsync(
        List<int> productGroupIds,
        CancellationToken cancellationToken);
}
