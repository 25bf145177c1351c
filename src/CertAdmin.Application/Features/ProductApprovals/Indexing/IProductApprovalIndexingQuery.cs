/*
 * Looks up one approval's search index document, which may be null, and checks whether an approval
 * exists.
 */
namespace CertAdmin.Application.Features.ProductApprovals.Indexing;

public interface IProductApprovalIndexingQuery
{
    Task<ProductApprovalSearchIndexDocument?> GetSearchIndexDocumentAsync(
        int approvalId,
        CancellationToken cancellationToken);

    Task<bool> ProductApprovalExistsAsync(
        int approvalId,
        CancellationToken cancellationToken);
}
