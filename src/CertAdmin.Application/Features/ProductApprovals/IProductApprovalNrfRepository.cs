/*
 * Write contract for a product approval's NRF entries, always scoped by approval id. It checks
 * that the approval exists, adds several numbers and returns DTOs, and removes one (bool) or many
 * (BulkDeleteResult).
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalNrfRepository
{
    Task<bool> ProductApprovalExistsAsync(int productApprovalId, CancellationToken cancellationToken);

    Task<List<ProductApprovalNrfDto>> AddNrfsAsync(
        int productApprovalId,
        string[] nrfNumbers,
        CancellationToken cancellationToken);

    Task<bool> RemoveNrfAsync(
        int productApprovalId,
        int nrfId,
        CancellationToken cancellationToken);

    Task<BulkDeleteResult> RemoveNrfsAsync(
        int productApprovalId,
        int[] nrfIds,
        CancellationToken cancellationToken);
}
