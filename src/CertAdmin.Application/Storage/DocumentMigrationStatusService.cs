/*
 * Reports how far document migration to file share storage has progressed. It skips the
 * pending-count query entirely when the storage provider is unconfigured. Otherwise it takes the
 * count for the requested scope and turns it into a message.
 */
namespace CertAdmin.Application.Storage;

public sealed record DocumentMigrationStatus(
    bool IsConfigured,
    int PendingDocumentCount,
    string Message);

public sealed class DocumentMigrationStatusService(
    IPendingDocumentMigrationQuery pendingMigrationQuery,
    IFileStorageProvider storageProvider)
{
    public async Task<DocumentMigrationStatus> GetStatusAsync(
        DocumentMigrationScope scope = DocumentMigrationScope.All,
        CancellationToken cancellationToken = default)
    {
        // Checked first so that no count query runs when migration is impossible; the count is
        // then reported as zero.
        if (!storageProvider.IsConfigured)
        {
            return new DocumentMigrationStatus(
                false,
                0,
                "File share storage is not configured; document migration is unavailable.");
        }

        var pendingCount = await pendingMigrationQuery.GetPendingMigrationCountAsync(scope, cancellationToken);
        // A count of 0 gives the all-migrated message, while 3 gives "3 documents are pending
        // migration…".
        return new DocumentMigrationStatus(
            true,
            pendingCount,
            pendingCount == 0
                ? "All documents have been migrated to file share storage."
                : $"{pendingCount} documents are pending migration to file share storage.");
    }
}
