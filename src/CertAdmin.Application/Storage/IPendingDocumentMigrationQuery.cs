/*
 * Pending migration contract: count the pending documents for a scope, or fetch a batch given a
 * batch size, a scope and a collection of document ids to exclude.
 */
namespace CertAdmin.Application.Storage;

public interface IPendingDocumentMigrationQuery
{
    Task<int> GetPendingMigrationCountAsync(
        DocumentMigrationScope scope,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<DocumentMigrationItem>> GetPendingMigrationBatchAsync(
        int batchSize,
        DocumentMigrationScope scope,
        IReadOnlyCollection<int> excludeDocumentIds,
        CancellationToken cancellationToken);
}
