using System.Runtime.CompilerServices;
using System.Threading.Channels;

namespace CertAdmin.Application.Features.ProductApprovals.Indexing;

/// <summary>An approval to bring up to date in the search index, and what asked for it.</summary>
public sealed record ProductApprovalIndexingWorkItem(int ApprovalId, string Source);

/// <summary>
/// The in-process queue of approvals to re-index; the caller's background worker reads it.
/// </summary>
public sealed class ProductApprovalIndexingQueue : IProductApprovalIndexingQueue
{
    private readonly Channel<ProductApprovalIndexingWorkItem> channel =
        Channel.CreateUnbounded<ProductApprovalIndexingWorkItem>(new UnboundedChannelOptions { SingleReader = true });

    public ValueTask EnqueueAsync(ProductApprovalIndexingWorkItem workItem, CancellationToken cancellationToken) =>
        channel.Writer.WriteAsync(workItem, cancellationToken);

    public async IAsyncEnumerable<ProductApprovalIndexingWorkItem> ReadAllAsync(
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        await foreach (var workItem in channel.Reader.ReadAllAsync(cancellationToken))
        {
            yield return workItem;
        }
    }
}

/// <summary>
/// Brings one approval up to date in the search index: indexes its document, or removes it from the index
/// when the approval has no indexable document (deleted, or no longer searchable).
/// </summary>
public sealed class ProductApprovalIndexingProcessor(IProductApprovalIndexingQuery query, IApprovalSearchIndex searchIndex)
{
    public async Task ProcessAsync(ProductApprovalIndexingWorkItem workItem, CancellationToken cancellationToken)
    {
        var document = await query.GetSearchIndexDocumentAsync(workItem.ApprovalId, cancellationToken);
        if (document is not null)
        {
            await searchIndex.IndexApprovalAsync(document, cancellationToken);
            return;
        }

        await searchIndex.DeleteApproval(workItem.ApprovalId, cancellationToken);
    }
}

/// <summary>
/// Rebuilds the search index: configures it with the search words, indexes every valid approval and
/// removes the invalid ones.
/// </summary>
public sealed class ProductApprovalSearchIndexMaintenanceService(
    IProductApprovalIndexMaintenanceQuery query,
    IApprovalSearchIndex searchIndex)
{
    public async Task RebuildAsync(CancellationToken cancellationToken)
    {
        await searchIndex.ConfigureIndexAsync(await query.GetSearchWordsAsync(cancellationToken), cancellationToken);
        await searchIndex.IndexApprovalsAsync(
            await query.GetValidSearchIndexDocumentsAsync(cancellationToken),
            cancellationToken);

        foreach (var approvalId in await query.GetInvalidSearchIndexApprovalIdsAsync(cancellationToken))
        {
            await searchIndex.DeleteApproval(approvalId, cancellationToken);
        }
    }
}
