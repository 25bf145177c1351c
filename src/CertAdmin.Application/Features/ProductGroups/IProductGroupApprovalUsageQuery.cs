/*
 * Reads how a product group is used by approvals: a count DTO, and the list of individual usages,
 * both for one group id.
 */
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.ProductGroups;

public interface IProductGroupApprovalUsageQuery
{
    Task<ProductApprovalProductGroupCountDto> GetProductApprovalProductGroupsAsync(
        int productGroupId,
        CancellationToken cancellationToken);

    Task<List<ProductGroupApprovalUsageDto>> GetProductGroupApprovalUsagesAsync(
        int productGroupId,
        CancellationToken cancellationToken);
}
