/*
 * Write contract for a product approval's NOBB entries, with every call scoped by approval id. It
 * checks that the approval exists, adds several numbers and returns DTOs, and removes one entry
 * (bool) or many (BulkDeleteResult).
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalNobbRepository
{
    Task<bool> ProductApprovalExistsAsync(int productApprovalId, CancellationToken cancellationToken);

    Task<List<ProductApprovalNobbDto>> AddNobbsAsync(
        int productApprovalId,
        string[] nobbNumbers,
        CancellationToken cancellationToken);

    Task<bool> RemoveNobbAsync(
        int productApprovalId,
        int nobbId,
        CancellationToken cancellationToken);

    Task<BulkDeleteResult> RemoveNobbsAsync(
        int productApprovalId,
        int[] nobbIds,
        CancellationToken cancellationToken);
}
