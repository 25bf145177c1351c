/*
 * Write contract for a product approval's GTINs, with every call scoped by approval id. It checks
 * that the approval exists, adds several numbers and returns their DTOs, and removes either one
 * entry (bool result) or many (BulkDeleteResult).
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalGtinRepository
{
    Task<bool> ProductApprovalExistsAsync(int productApprovalId, CancellationToken cancellationToken);

    Task<List<ProductApprovalGtinDto>> AddGtinsAsync(
        int productApprovalId,
        string[] gtinNumbers,
        CancellationToken cancellationToken);

    Task<bool> RemoveGtinAsync(
        int productApprovalId,
        int gtinId,
        CancellationToken cancellationToken);

    Task<BulkDeleteResult> RemoveGtinsAsync(
        int productApprovalId,
        int[] gtinIds,
        CancellationToken cancellationToken);
}
