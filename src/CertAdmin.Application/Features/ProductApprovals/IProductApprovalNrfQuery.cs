/*
 * Reads the NRF entries attached to one product approval, chosen by its id.
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalNrfQuery
{
    Task<List<ProductApprovalNrfDto>> GetNrfsAsync(int productApprovalId, CancellationToken cancellationToken);
}
