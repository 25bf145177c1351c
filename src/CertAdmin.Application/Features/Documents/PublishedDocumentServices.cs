using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Storage;

namespace CertAdmin.Application.Features.Documents;

/// <summary>A published document of an approval, as the list shows it; the caller's query fills it.</summary>
public class PublishedDocumentDto;

/// <summary>What deleting a published document left to remove from file storage.</summary>
public sealed record PublishedDocumentDeletion(string? StorageKey);

/// <summary>A published document's content for download.</summary>
public sealed record PublishedDocumentFile(string FileName, string ContentType, Stream Content);

/// <summary>
/// Publishes the URL of an approval's document page.
/// </summary>
public sealed class DocumentUrlPublicationService(IDocumentUrlRepository repository)
{
    public async Task<Result> PublishAsync(int approvalId, string url, CancellationToken cancellationToken)
    {
        // A path such as "/a/b" parses as an absolute file URI on Unix: a web address is what is meant.
        if (!Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var absoluteUrl)
            || absoluteUrl.Scheme is not ("http" or "https"))
        {
            return Result.ValidationFailed("Lenken må være en fullstendig URL.");
        }

        await repository.PublishAsync(approvalId, absoluteUrl.AbsoluteUri, cancellationToken);
        return Result.Success();
    }
}

/// <summary>
/// Reads a published document: from file storage when it has a storage key, else its stored bytes.
/// </summary>
public sealed class PublishedDocumentFileReadService(IPublishedDocumentQuery query, IFileStorageProvider storageProvider)
{
    public async Task<Result<PublishedDocumentFile>> GetAsync(int approvalId, string fileName, CancellationToken cancellationToken)
    {
        var document = await query.GetAsync(approvalId, fileName, cancellationToken);
        var contentType = FileContentType.FromFileName(fileName);
        if (!string.IsNullOrWhiteSpace(document?.StorageKey) && storageProvider.IsConfigured)
        {
            return Result.Success(new PublishedDocumentFile(
                fileName, contentType, await storageProvider.DownloadAsync(document.StorageKey, cancellationToken)));
        }

        return document?.FileData is { Length: > 0 } bytes
            ? Result.Success(new PublishedDocumentFile(fileName, contentType, new MemoryStream(bytes, writable: false)))
            : Result.NotFound<PublishedDocumentFile>($"Fant ikke dokumentet {fileName}.");
    }
}

/// <summary>
/// Deletes a published document, then its stored file.
/// </summary>
public sealed class PublishedDocumentDeletionService(
    IPublishedDocumentDeletionRepository repository,
    IUnitOfWork unitOfWork,
    IFileStorageProvider storageProvider)
{
    public async Task<Result> DeleteAsync(int id, CancellationToken cancellationToken)
    {
        var deletion = await unitOfWork.ExecuteInTransactionAsync(
            transactionCancellationToken => repository.DeleteAsync(id, storageProvider.IsConfigured, transactionCancellationToken),
            cancellationToken);
        if (deletion is Result<PublishedDocumentDeletion>.Failed failed)
        {
            return new Result.Failed(failed.Failure);
        }

        if (!string.IsNullOrWhiteSpace(deletion.Value.StorageKey))
        {
            await storageProvider.DeleteIfExistsAsync(deletion.Value.StorageKey, cancellationToken);
        }

        return Result.Success();
    }
}
