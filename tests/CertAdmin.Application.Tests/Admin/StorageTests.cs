/*
 * Tests moving stored documents into a file storage provider and reporting how many are still
 * waiting. Resolve registers substitutes for the pending-document query, the ownership repository
 * and storage, together with a unit of work prepared by RunsOperations, null loggers and the
 * system clock. PendingDocuments marks storage as configured and stubs the batch query so that the
 * first call returns the given documents and later calls return an empty batch. It also makes each
 * upload return the key it was given. The tests check the summary counts, the upload key and
 * metadata, the batch size limits and what happens when storage is not configured.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace CertAdmin.Application.Tests.Admin;

public class StorageTests
{
    private readonly IPendingDocumentMigrationQuery pending = Substitute.For<IPendingDocumentMigrationQuery>();
    private readonly IDocumentMigrationOwnershipRepository ownership = Substitute.For<IDocumentMigrationOwnershipRepository>();
    private readonly IFileStorageProvider storage = Substitute.For<IFileStorageProvider>();

    /// <summary>
    /// Every call registers the same field substitutes, so stubs set in a test apply to whichever
    /// service is resolved.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(pending)
        .AddSingleton(ownership)
        .AddSingleton(storage)
        .AddSingleton(Substitute.For<IUnitOfWork>().RunsOperations<string>())
        .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>))
        .AddSingleton(TimeProvider.System));

    private void PendingDocuments(params DocumentMigrationItem[] documents)
    {
        storage.IsConfigured.Returns(true);
        pending.GetPendingMigrationCountAsync(DocumentMigrationScope.All, Arg.Any<CancellationToken>()).Returns(documents.Length);
        // The stub matches only batch size 50 and the All scope. The id collection argument
        // matches any value.
        pending.GetPendingMigrationBatchAsync(50, DocumentMigrationScope.All, Arg.Any<IReadOnlyCollection<int>>(), Arg.Any<CancellationToken>())
            .Returns(documents, Array.Empty<DocumentMigrationItem>());
        // Each upload returns its key argument as the stored key.
        storage.UploadAsync(Arg.Any<Stream>(), Arg.Any<string>(), Arg.Any<string?>(), Arg.Any<IDictionary<string, string>?>(), Arg.Any<CancellationToken>())
            .Returns(call => call.ArgAt<string>(1));
    }

    [Fact]
    public async Task Migration_uploads_each_stored_document_and_marks_it_migrated()
    {
        // Document 1 has content and company details. Document 2 has null content and is expected
        // to be skipped, not uploaded.
        PendingDocuments(
            new DocumentMigrationItem(1, "rapport.pdf", [1, 2, 3], 10, null, "TE-100", 5, "Acme"),
            new DocumentMigrationItem(2, "tom.pdf", null, 10, null));
        // Only document 1 is stubbed to report one marked row.
        ownership.TryMarkMigratedAsync(1, Arg.Any<string>(), Arg.Any<CancellationToken>()).Returns(1);

        var summary = Assert.IsType<Result<DocumentMigrationSummary>.Succeeded>(
            await Resolve<DocumentMigrationService>().StartMigrationAsync()).Value;

        // Two found, one migrated, one skipped and none failed.
        Assert.Equal((2, 1, 1, 0), (summary.TotalDocuments, summary.MigratedCount, summary.SkippedCount, summary.FailedCount));
        // The upload key must start with companies/, the content type must be application/pdf for
        // the .pdf file, and the metadata must carry approval id 10 as text.
        await storage.Received(1).UploadAsync(Arg.Any<Stream>(), Arg.Is<string>(key => key.StartsWith("companies/")),
            "application/pdf", Arg.Is<IDictionary<string, string>>(m => m["ApprovalId"] == "10"), Arg.Any<CancellationToken>());
        // The key used to mark the row must contain /approvals/.
        await ownership.Received(1).TryMarkMigratedAsync(1, Arg.Is<string>(key => key.Contains("/approvals/")), Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task A_document_whose_row_was_taken_meanwhile_counts_as_failed()
    {
        // TryMarkMigratedAsync is not stubbed for id 3, so it returns 0 rows and the document
        // counts as failed.
        PendingDocuments(new DocumentMigrationItem(3, "a.pdf", [1], null, 7));

        var summary = await Resolve<DocumentMigrationService>().MigrateDocumentsAsync();

        Assert.Equal(1, summary.FailedCount);
        Assert.False(summary.Success);
        // The single error message must name the document by its id.
        Assert.Contains("DocumentId=3", Assert.Single(summary.Errors));
    }

    [Fact]
    public async Task Migration_takes_batches_of_1_to_500_and_needs_configured_storage()
    {
        var service = Resolve<DocumentMigrationService>();

        // Batch sizes 0 and 501 fail validation even with storage unconfigured, so the size check
        // comes first. 500 passes that check and then fails because storage is unavailable.
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<DocumentMigrationSummary>.Failed)await service.StartMigrationAsync(0)).Failure);
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<DocumentMigrationSummary>.Failed)await service.StartMigrationAsync(501)).Failure);
        Assert.IsType<ResultFailure.ServiceUnavailableFailure>(((Result<DocumentMigrationSummary>.Failed)await service.StartMigrationAsync(500)).Failure);
        // MigrateDocumentsAsync throws instead of returning a failure when storage is not
        // configured.
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.MigrateDocumentsAsync());
    }

    [Fact]
    public async Task Status_counts_the_pending_documents_or_says_storage_is_not_configured()
    {
        var service = Resolve<DocumentMigrationStatusService>();
        // With IsConfigured unstubbed it reads false, and the pending count is expected to be 0.
        Assert.Equal((false, 0), await Status());

        storage.IsConfigured.Returns(true);
        pending.GetPendingMigrationCountAsync(DocumentMigrationScope.ApprovalDocuments, Arg.Any<CancellationToken>()).Returns(4);
        Assert.Equal((true, 4), await Status());

        // A local function lets both checks read the same scope and compare as tuples.
        async Task<(bool, int)> Status()
        {
            var status = await service.GetStatusAsync(DocumentMigrationScope.ApprovalDocuments);
            return (status.IsConfigured, status.PendingDocumentCount);
        }
    }
}
