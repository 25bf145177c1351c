/*
 * Reads the GTIN entries attached to one product approval, chosen by its id.
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalGtinQuery
{
    Task<List<ProductApprovalGtinDto>> GetGtinsAsync(int productApprovalId, CancellationToken cancellationToken);
}
