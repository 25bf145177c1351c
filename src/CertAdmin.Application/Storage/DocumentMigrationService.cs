/*
 * Copies document bytes into the configured external file storage in batches and records each copy
 * through an ownership repository. StartMigrationAsync validates the batch size and storage
 * configuration into a Result, then calls MigrateDocumentsAsync. That method counts pending
 * documents, then pulls batches that exclude the ids it has already attempted and hands each
 * document to MigrateDocumentAsync. MigrateDocumentAsync builds a storage key and metadata,
 * uploads through FileUploadService and, inside the upload callback, marks the row migrated.
 * Failures are counted per document and kept in a capped error list, while cancellation ends the
 * whole run.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Documents;
using Microsoft.Extensions.Logging;

namespace CertAdmin.Application.Storage;

/// <summary>
/// Thrown when marking a document migrated changes a row count other than one; being an
/// InvalidOperationException, the batch loop's general catch records it as a failed document.
/// </summary>
public sealed class DocumentMigrationOwnershipLostException(int documentId)
    : InvalidOperationException($"Document migration ownership was lost. DocumentId={documentId}");

/// <summary>
/// A document whose FileData is null or whose FileName is empty is skipped. ApprovalId takes
/// precedence over ProdocMatrixId for both metadata and storage key, and ApprovalNumber and the
/// company fields only feed the approval key.
/// </summary>
public sealed record DocumentMigrationItem(
    int Id,
    string FileName,
    byte[]? FileData,
    int? ApprovalId,
    int? ProdocMatrixId,
    string? ApprovalNumber = null,
    int? CompanyId = null,
    string? CompanyName = null);

public partial class DocumentMigrationService(
    IPendingDocumentMigrationQuery pendingMigrationQuery,
    IDocumentMigrationOwnershipRepository ownershipRepository,
    IFileStorageProvider storageProvider,
    FileUploadService fileUploadService,
    ILogger<DocumentMigrationService> logger,
    TimeProvider timeProvider)
{
    /// <summary>
    /// Shared by both entry points: the Result path wraps it as ServiceUnavailable, and the direct
    /// path throws it.
    /// </summary>
    private const string UnavailableStorageMessage = "FileShareStorage is not configured; document migration is unavailable.";

    public bool IsConfigured => storageProvider.IsConfigured;

    public async Task<Result<DocumentMigrationSummary>> StartMigrationAsync(
        int batchSize = 50,
        DocumentMigrationScope scope = DocumentMigrationScope.All,
        CancellationToken cancellationToken = default)
    {
        // Values outside 1–500, such as 0 or 501, fail validation before storage configuration is
        // even checked.
        if (batchSize is < 1 or > 500)
        {
            return Result.ValidationFailed<DocumentMigrationSummary>("Batch size must be between 1 and 500.");
        }

        if (!IsConfigured)
        {
            return Result.ServiceUnavailable<DocumentMigrationSummary>(UnavailableStorageMessage);
        }

        // Configuration was checked just above, so the throw inside MigrateDocumentsAsync is not
        // reached here; other exceptions from the queries still propagate rather than becoming a
        // Result.
        var summary = await MigrateDocumentsAsync(batchSize, scope, cancellationToken);
        return Result.Success(summary);
    }

    /// <summary>
    /// Unlike StartMigrationAsync, this returns the summary directly, throws when storage is
    /// unconfigured, and passes batchSize to the query as given.
    /// </summary>
    public async Task<DocumentMigrationSummary> MigrateDocumentsAsync(
        int batchSize = 50,
        DocumentMigrationScope scope = DocumentMigrationScope.All,
        CancellationToken cancellationToken = default)
    {
        if (!IsConfigured)
        {
            throw new InvalidOperationException(UnavailableStorageMessage);
        }

        var startTime = timeProvider.GetUtcNow().UtcDateTime;
        var result = new DocumentMigrationSummary();

        LogStartingDocumentMigration(logger, scope);

        // The count is taken once and is used only for the zero short-circuit and progress
        // logging; the loop below runs until a batch comes back empty, whatever this number says.
        result.TotalDocuments = await pendingMigrationQuery.GetPendingMigrationCountAsync(scope, cancellationToken);

        LogFoundDocumentsToMigrate(logger, result.TotalDocuments);

        // With nothing pending, all counts stay zero, so Success is true, and no batch query is
        // made.
        if (result.TotalDocuments == 0)
        {
            result.Duration = timeProvider.GetUtcNow().UtcDateTime - startTime;
            return result;
        }

        // Collects every id already attempted, whether migrated, skipped or failed, and is passed
        // to each batch query.
        var processedIds = new HashSet<int>();

        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var documents = await pendingMigrationQuery.GetPendingMigrationBatchAsync(
                batchSize,
                scope,
                processedIds,
                cancellationToken);

            if (documents.Count == 0)
            {
                break;
            }

            foreach (var document in documents)
            {
                // The id is recorded before the attempt, so a document that throws is included in
                // the next query's exclusions as well.
                processedIds.Add(document.Id);

                try
                {
                    var migrated = await MigrateDocumentAsync(document, cancellationToken);
                    if (migrated)
                    {
                        result.MigratedCount++;
                    }
                    else
                    {
                        result.SkippedCount++;
                    }

                    // Progress is logged only when the migrated count reaches a multiple of 100,
                    // such as 100 or 200; skips and failures never trigger it.
                    if (migrated && result.MigratedCount % 100 == 0)
                    {
                        LogMigratedDocuments(logger, result.MigratedCount, result.TotalDocuments);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation aborts the run instead of being counted as a failed document,
                    // so the partial summary is not returned.
                    throw;
                }
                catch (Exception ex)
                {
                    result.FailedCount++;
                    // For example: "Document 42 (a.pdf): message".
                    var error = $"Document {document.Id} ({document.FileName}): {ex.Message}";
                    result.Errors.Add(error);

                    LogFailedToMigrateDocument(logger, ex, document.Id);

                    // Keeps only the newest 100 messages: the 101st error drops the oldest, while
                    // FailedCount keeps counting all of them.
                    if (result.Errors.Count > 100)
                    {
                        result.Errors.RemoveAt(0);
                    }
                }
            }
        }

        result.Duration = timeProvider.GetUtcNow().UtcDateTime - startTime;

        LogDocumentMigrationCompleted(
            logger, result.MigratedCount, result.SkippedCount, result.FailedCount, result.Duration);

        return result;
    }

    /// <summary>
    /// Returns false for a skipped document, returns true once upload and marking succeed, and
    /// throws on any other outcome.
    /// </summary>
    private async Task<bool> MigrateDocumentAsync(
        DocumentMigrationItem document,
        CancellationToken cancellationToken)
    {
        // Only a null byte array counts as missing; an empty array is still uploaded.
        if (document.FileData is null || string.IsNullOrEmpty(document.FileName))
        {
            LogSkippingDocumentWithoutFileDataOrFilename(logger, document.Id);
            return false;
        }

        // Invariant culture keeps ids free of locale formatting, and "O" writes a round-trip ISO
        // 8601 UTC timestamp.
        var metadata = new Dictionary<string, string>
        {
            ["DocumentId"] = document.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["OriginalFileName"] = document.FileName,
            ["MigratedAt"] = timeProvider.GetUtcNow().UtcDateTime.ToString("O")
        };

        // At most one parent id is recorded: ApprovalId wins when both are present.
        if (document.ApprovalId.HasValue)
        {
            metadata["ApprovalId"] = document.ApprovalId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        else if (document.ProdocMatrixId.HasValue)
        {
            metadata["ProdocMatrixId"] = document.ProdocMatrixId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        var contentType = FileContentType.FromFileName(document.FileName);
        // The stream is disposed when this method exits, after ExecuteAsync has finished with it.
        using var stream = new MemoryStream(document.FileData);
        var uploadItem = new FileUploadItem(stream, document.FileName, contentType);

        // The callback's returned string is the storage key written to the row; any exception from
        // it propagates out of this method to the batch loop.
        await fileUploadService.ExecuteAsync<string>(
            [uploadItem],
            (_, _) => GenerateStorageKey(document),
            (_, _) => metadata,
            async (uploadedFiles, transactionCancellationToken) =>
            {
                // Single() expects exactly one uploaded file, matching the one item passed in, and
                // a null StorageKey throws.
                var uploadedStorageKey = uploadedFiles.Single().StorageKey
                    ?? throw new InvalidOperationException("Migrating documents to external storage requires configured file storage.");
                var updatedRows = await ownershipRepository.TryMarkMigratedAsync(
                    document.Id,
                    uploadedStorageKey,
                    transactionCancellationToken);
                // Any count other than exactly one, whether zero or several, is treated as lost
                // ownership and thrown.
                if (updatedRows != 1)
                {
                    throw new DocumentMigrationOwnershipLostException(document.Id);
                }

                return uploadedStorageKey;
            },
            cancellationToken);

        LogMigratedDocumentToExternalStorage(logger, document.Id);
        return true;
    }

    /// <summary>
    /// Picks the approval-based key, then the matrix-based key, and otherwise falls back to an
    /// id-based path.
    /// </summary>
    private static string GenerateStorageKey(DocumentMigrationItem document)
    {
        if (document.ApprovalId.HasValue)
        {
            return StorageKeyGenerator.GenerateApprovalDocumentKey(
                document.CompanyId,
                document.CompanyName,
                document.ApprovalNumber,
                document.FileName ?? "unnamed");
        }

        if (document.ProdocMatrixId.HasValue)
        {
            return StorageKeyGenerator.GenerateProdocMatrixDocumentKey(
                document.ProdocMatrixId.Value,
                document.FileName ?? "unnamed");
        }

        // The "N" format gives 32 hex digits without hyphens, for example documents/42/ followed
        // by 32 hex digits; a new GUID is drawn on every call, so a retry gets a different key.
        return $"documents/{document.Id}/{Guid.NewGuid():N}";
    }

    #region Logging

    /// <summary>
    /// Source-generated logging methods using event ids 1046 to 1052.
    /// </summary>
    [LoggerMessage(
        EventId = 1046,
        Level = LogLevel.Information,
        Message = "Starting document migration to file share storage (scope: {Scope})")]
    private static partial void LogStartingDocumentMigration(ILogger logger, DocumentMigrationScope scope);

    [LoggerMessage(
        EventId = 1047,
        Level = LogLevel.Information,
        Message = "Found {Count} documents to migrate")]
    private static partial void LogFoundDocumentsToMigrate(ILogger logger, int count);

    [LoggerMessage(
        EventId = 1048,
        Level = LogLevel.Information,
        Message = "Migrated {Count}/{Total} documents")]
    private static partial void LogMigratedDocuments(ILogger logger, int count, int total);

    [LoggerMessage(
        EventId = 1049,
        Level = LogLevel.Error,
        Message = "Failed to migrate document {DocumentId}")]
    private static partial void LogFailedToMigrateDocument(ILogger logger, Exception exception, int documentId);

    [LoggerMessage(
        EventId = 1050,
        Level = LogLevel.Information,
        Message = "Document migration completed. Migrated: {Migrated}, Skipped: {Skipped}, Failed: {Failed}, Duration: {Duration}")]
    private static partial void LogDocumentMigrationCompleted(
        ILogger logger, int migrated, int skipped, int failed, TimeSpan duration);

    [LoggerMessage(
        EventId = 1051,
        Level = LogLevel.Warning,
        Message = "Skipping document {DocumentId} - no file data or filename")]
    private static partial void LogSkippingDocumentWithoutFileDataOrFilename(ILogger logger, int documentId);

    [LoggerMessage(
        EventId = 1052,
        Level = LogLevel.Debug,
        Message = "Migrated document {DocumentId} to external storage")]
    private static partial void LogMigratedDocumentToExternalStorage(ILogger logger, int documentId);

    #endregion
}
