/*
 * Ownership marker for migrated documents, taking a document id and storage key and returning an
 * int rather than a bool.
 */
namespace CertAdmin.Application.Storage;

public interface IDocumentMigrationOwnershipRepository
{
    Task<int> TryMarkMigratedAsync(
        int documentId,
        string storageKey,
        CancellationToken cancellationToken);
}
