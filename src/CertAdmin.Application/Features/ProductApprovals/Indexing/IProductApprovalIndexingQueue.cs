/*
 * Queue contract for indexing work: EnqueueAsync adds a work item, and ReadAllAsync exposes the
 * queued items as an async stream for a reader to iterate.
 */
using System.Runtime.CompilerServices;

namespace CertAdmin.Application.Features.ProductApprovals.Indexing;

public interface IProductApprovalIndexingQueue
{
    ValueTask EnqueueAsync(
        ProductApprovalIndexingWorkItem workItem,
        CancellationToken cancellationToken);

    IAsyncEnumerable<ProductApprovalIndexingWorkItem> ReadAllAsync(
        CancellationToken cancellationToken);
}

/// <summary>
/// Each source string is produced by nameof and so equals its constant's identifier. Renaming a
/// constant therefore also changes the recorded value, for example ApprovalControl is recorded as
/// "ApprovalControl".
/// </summary>
public static class ProductApprovalIndexingSources
{
    public const string ProductApprovalCreate = nameof(ProductApprovalCreate);
    public const string ProductApprovalUpdate = nameof(ProductApprovalUpdate);
    public const string RevisionPortfolioBatch = nameof(RevisionPortfolioBatch);
    public const string ApprovalControl = nameof(ApprovalControl);
    public const string ApplicationApprovalHandoff = nameof(ApplicationApprovalHandoff);
}
