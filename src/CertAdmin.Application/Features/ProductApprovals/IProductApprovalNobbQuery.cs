/*
 * Reads the NOBB entries of one product approval, and checks whether a given NOBB entry is in use
 * for that approval.
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalNobbQuery
{
    Task<List<ProductApprovalNobbDto>> GetNobbsAsync(int productApprovalId, CancellationToken cancellationToken);
    Task<bool> IsNobbNumberUsedAsync(int productApprovalId, int nobbId, CancellationToken cancellationToken);
}
