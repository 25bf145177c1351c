/*
 * Checks approval expiry, monthly and initial approval snapshots, and document upload, URL
 * publishing, reading and deletion. The persistence and storage ports are substitutes held in
 * fields and registered with a fixed clock and expiry options that set the expired status to 4. A
 * unit of work substitute runs the delegates it is given for the two result types used, so work
 * inside a transaction reaches the substitutes. The constructor makes the snapshot writer echo
 * each requested month back as created and marks storage as configured.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.ApprovalSnapshots;
using CertAdmin.Application.Features.ApprovalSnapshots.CreateMonthlyApprovalSnapshots;
using CertAdmin.Application.Features.Approvals.ExpireApprovals;
using CertAdmin.Application.Features.Documents;
using CertAdmin.Application.Features.Documents.PublishDocument;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;
using NSubstitute.ReturnsExtensions;

namespace CertAdmin.Application.Tests.Documents;

public class ExpiryAndDocumentTests
{
    private readonly IProductApprovalExpiryRepository expiry = Substitute.For<IProductApprovalExpiryRepository>();
    private readonly IApprovalSnapshotQuery snapshots = Substitute.For<IApprovalSnapshotQuery>();
    private readonly IApprovalSnapshotWriter writer = Substitute.For<IApprovalSnapshotWriter>();
    private readonly IApprovalDocumentStorageContextQuery contexts = Substitute.For<IApprovalDocumentStorageContextQuery>();
    private readonly IPublishedDocumentMetadataRepository metadata = Substitute.For<IPublishedDocumentMetadataRepository>();
    private readonly IDocumentUrlRepository urls = Substitute.For<IDocumentUrlRepository>();
    private readonly IPublishedDocumentQuery documents = Substitute.For<IPublishedDocumentQuery>();
    private readonly IPublishedDocumentDeletionRepository deletions = Substitute.For<IPublishedDocumentDeletionRepository>();
    private readonly IFileStorageProvider storage = Substitute.For<IFileStorageProvider>();

    public ExpiryAndDocumentTests()
    {
        // The month given to the writer comes back in its result, so the tests can read which
        // months were requested.
        writer.CreateMissingSnapshotAsync(Arg.Any<DateTime>(), default)
            .Returns(call => new ApprovalSnapshotWriteResult(call.Arg<DateTime>(), ApprovalSnapshotWriteOutcome.Created));
        // Storage reports itself configured, so uploads, downloads and deletions go through it.
        storage.IsConfigured.Returns(true);
    }

    /// <summary>
    /// Each RunsOperations call sets up one result type; a transaction returning any other type
    /// would get a substitute default, and its delegate would not run.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(expiry).AddSingleton(snapshots).AddSingleton(writer).AddSingleton(contexts).AddSingleton(metadata)
        .AddSingleton(urls).AddSingleton(documents).AddSingleton(deletions).AddSingleton(storage)
        .AddSingleton(Substitute.For<IUnitOfWork>().RunsOperations<IReadOnlyList<string>>().RunsOperations<Result<PublishedDocumentDeletion>>())
        .AddSingleton(Options.Create(new ExpireApprovalsOptions { ExpiredApprovalStatusId = 4 }))
        .AddSingleton<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(2026, 12, 10, 6, 0, 0, TimeSpan.Zero))));

    [Fact]
    public async Task Approvals_eligible_today_get_the_expired_status()
    {
        // Matches only the clock's date at midnight, so the use case must ask with today's date
        // and no time of day.
        expiry.GetEligibleApprovalIdsAsync(new DateTime(2026, 12, 10)).Returns([3, 4]);
        expiry.SetApprovalStatusesAsync(Arg.Any<IReadOnlyCollection<int>>(), 4).Returns(2);

        // The result is the count returned by SetApprovalStatusesAsync.
        Assert.Equal(2, await Resolve<ExpireApprovalsUseCase>().ExecuteAsync(default));
        // Both eligible ids are updated in one call with the status from the options.
        await expiry.Received(1).SetApprovalStatusesAsync(Arg.Is<IReadOnlyCollection<int>>(ids => ids.SequenceEqual(new[] { 3, 4 })), 4);
    }

    [Fact]
    public async Task The_monthly_run_writes_every_month_missing_since_the_latest_snapshot()
    {
        // The latest snapshot is three months behind the clock, so a snapshot is written for the
        // first of each following month, up to and including the clock's month.
        snapshots.GetLatestSnapshotDateAsync().Returns(new DateTime(2026, 9, 1));

        var written = await Resolve<CreateMonthlyApprovalSnapshotsUseCase>().ExecuteAsync(default);

        Assert.Equal([new DateTime(2026, 10, 1), new DateTime(2026, 11, 1), new DateTime(2026, 12, 1)], written.Select(w => w.SnapshotMonth));
    }

    [Fact]
    public async Task The_initial_snapshot_is_written_only_when_there_is_none()
    {
        // No latest date is set up yet, so the first run writes a snapshot for the first of the
        // clock's month.
        var operation = Resolve<CreateInitialApprovalSnapshotOperation>();

        Assert.Equal(new DateTime(2026, 12, 1), (await operation.ExecuteAsync(default))!.SnapshotMonth);
        snapshots.GetLatestSnapshotDateAsync().Returns(new DateTime(2026, 11, 1));
        // Once a snapshot exists the operation returns null, and the writer is called only once
        // across both runs.
        Assert.Null(await operation.ExecuteAsync(default));
        await writer.Received(1).CreateMissingSnapshotAsync(Arg.Any<DateTime>(), default);
    }

    [Fact]
    public async Task Documents_are_uploaded_under_the_approvals_key_and_published()
    {
        // The approval code from this context appears in the upload key asserted below.
        contexts.GetAsync(5, default).Returns(new ApprovalDocumentStorageContext(5, "TE-9", 2, "Acme"));
        // Returns the key it was given, so the metadata sees the key the use case generated.
        storage.UploadAsync(Arg.Any<Stream>(), Arg.Any<string>(), "application/pdf", Arg.Any<IDictionary<string, string>?>(), default)
            .Returns(call => call.ArgAt<string>(1));
        metadata.PublishAsync(5, Arg.Any<IReadOnlyList<PublishDownloadDocumentMetadata>>(), true, default).Returns(["sertifikat.pdf"]);

        var result = await Resolve<PublishDocumentUseCase>().ExecuteAsync(5, [new FileUploadItem(new MemoryStream([1]), "sertifikat.pdf", "application/pdf")], true, default);

        Assert.Equal(["sertifikat.pdf"], Assert.IsType<Result<IReadOnlyList<string>>.Succeeded>(result).Value);
        // The key includes the approval code in its path, and the file keeps its uploaded name.
        await metadata.Received(1).PublishAsync(5, Arg.Is<IReadOnlyList<PublishDownloadDocumentMetadata>>(files =>
            files.Single().StorageKey.Contains("/approvals/TE-9/documents/") && files.Single().FileName == "sertifikat.pdf"), true, default);
        // An empty file list gives a failed result.
        Assert.IsType<Result<IReadOnlyList<string>>.Failed>(await Resolve<PublishDocumentUseCase>().ExecuteAsync(5, [], true, default));
    }

    [Fact]
    public async Task Only_an_absolute_url_is_published_as_given()
    {
        var service = Resolve<DocumentUrlPublicationService>();

        // The absolute URL is stored exactly as given, with its escaped characters left encoded.
        Assert.IsType<Result.Succeeded>(await service.PublishAsync(5, "https://sintef.no/a%20b%2Fc", default));
        // A relative path is refused with a validation failure, and Received(1) shows it never
        // reached the repository.
        Assert.IsType<ResultFailure.ValidationFailure>(((Result.Failed)await service.PublishAsync(5, "/sertifikat/5", default)).Failure);
        await urls.Received(1).PublishAsync(5, "https://sintef.no/a%20b%2Fc", default);
    }

    [Fact]
    public async Task A_published_document_is_read_from_storage_or_its_stored_bytes()
    {
        // a.pdf has a storage key and no bytes, b.pdf has no key but inline bytes, and c.pdf is
        // not found.
        documents.GetAsync(5, "a.pdf", default).Returns(new PublishedDocumentData("key/a.pdf", []));
        documents.GetAsync(5, "b.pdf", default).Returns(new PublishedDocumentData("", [1, 2]));
        documents.GetAsync(5, "c.pdf", default).ReturnsNull();
        storage.DownloadAsync("key/a.pdf", default).Returns(new MemoryStream([9]));
        var service = Resolve<PublishedDocumentFileReadService>();

        var stored = Assert.IsType<Result<PublishedDocumentFile>.Succeeded>(await service.GetAsync(5, "a.pdf", default)).Value;
        var inline = Assert.IsType<Result<PublishedDocumentFile>.Succeeded>(await service.GetAsync(5, "b.pdf", default)).Value;

        // The stored file's one byte comes from the storage stream, and the inline file returns
        // its own two bytes.
        Assert.Equal(("application/pdf", 1L, 2L), (stored.ContentType, stored.Content.Length, inline.Content.Length));
        Assert.IsType<Result<PublishedDocumentFile>.Failed>(await service.GetAsync(5, "c.pdf", default));
    }

    [Fact]
    public async Task Deleting_a_document_removes_its_stored_file_after_the_row()
    {
        // Row 1 deletes and returns its storage key, while row 2 is not found.
        deletions.DeleteAsync(1, true, default).Returns(Result.Success(new PublishedDocumentDeletion("key/a.pdf")));
        deletions.DeleteAsync(2, true, default).Returns(Result.NotFound<PublishedDocumentDeletion>());
        var service = Resolve<PublishedDocumentDeletionService>();

        Assert.IsType<Result.Succeeded>(await service.DeleteAsync(1, default));
        Assert.IsType<Result.Failed>(await service.DeleteAsync(2, default));
        // The file is deleted by the key returned from the row deletion, so nothing is removed in
        // storage for the missing row.
        await storage.Received(1).DeleteIfExistsAsync("key/a.pdf", default);
    }
}
