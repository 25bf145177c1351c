/*
 * Feeds index maintenance with the search word list, the documents for approvals that are valid to
 * index, and the ids of approvals that are not.
 */
namespace CertAdmin.Application.Features.ProductApprovals.Indexing;

public interface IProductApprovalIndexMaintenanceQuery
{
    Task<IReadOnlyList<string>> GetSearchWordsAsync(CancellationToken cancellationToken);

    Task<IReadOnlyList<ProductApprovalSearchIndexDocument>> GetValidSearchIndexDocumentsAsync(
        CancellationToken cancellationToken);

    Task<IReadOnlyList<int>> GetInvalidSearchIndexApprovalIdsAsync(
        CancellationToken cancellationToken);
}
