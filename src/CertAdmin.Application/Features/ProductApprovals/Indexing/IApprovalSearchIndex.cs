/*
 * Search index contract. ConfigureIndexAsync sets up the index with a word list,
 * IndexApprovalAsync writes one document and returns a bool, IndexApprovalsAsync writes many and
 * returns an int, and DeleteApproval removes one by ident.
 */
namespace CertAdmin.Application.Features.ProductApprovals.Indexing;

public interface IApprovalSearchIndex
{
    Task ConfigureIndexAsync(
        IReadOnlyCollection<string> wordList,
        CancellationToken cancellationToken = default);

    Task<bool> IndexApprovalAsync(
        ProductApprovalSearchIndexDocument approval,
        CancellationToken cancellationToken = default);

    Task<int> IndexApprovalsAsync(
        IReadOnlyCollection<ProductApprovalSearchIndexDocument> approvals,
        CancellationToken cancellationToken = default);

    Task<int> DeleteApproval(
        int ident,
        CancellationToken cancellationToken = default);
}
