/*
 * Uploads a batch of files, then saves their metadata in a single database transaction, and
 * removes the stored files again if anything fails. With a configured storage provider, each file
 * is uploaded under a key built by the caller and recorded by the key the provider returns.
 * Without one, the content is read into memory and kept as bytes. The collected list goes to the
 * caller's commit callback inside the unit of work.
 */
using CertAdmin.Application.Features.Documents;
using CertAdmin.Application.Common.Transactions;

namespace CertAdmin.Application.Storage;

public sealed record UploadedFile(
    string FileName,
    string ContentType,
    string? StorageKey,
    byte[]? FileData
);

public sealed class FileUploadService(
    IFileStorageProvider storageProvider,
    IUnitOfWork unitOfWork
)
{
    public async Task<TResult> ExecuteAsync<TResult>(
        IReadOnlyList<FileUploadItem> files,
        Func<int, FileUploadItem, string> storageKeyFactory,
        Func<int, FileUploadItem, IDictionary<string, string>> metadataFactory,
        Func<IReadOnlyList<UploadedFile>, CancellationToken, Task<TResult>> commitMetadata,
        CancellationToken cancellationToken
    )
    {
        ArgumentNullException.ThrowIfNull(files);
        ArgumentNullException.ThrowIfNull(storageKeyFactory);
        ArgumentNullException.ThrowIfNull(metadataFactory);
        ArgumentNullException.ThrowIfNull(commitMetadata);

        if (files.Count == 0)
        {
            throw new ArgumentException("At least one upload file is required.", nameof(files));
        }

        var uploadedFiles = new List<UploadedFile>(files.Count);

        try
        {
            for (var index = 0; index < files.Count; index++)
            {
                var file = files[index];

                // Without storage, StorageKey stays null and FileData holds the bytes, so the
                // commit callback has to handle both shapes.
                if (!storageProvider.IsConfigured)
                {
                    uploadedFiles.Add(
                        new UploadedFile(
                            file.FileName,
                            file.ContentType,
                            null,
                            await ReadAllBytesAsync(file.Content, cancellationToken)
                        )
                    );
                    continue;
                }

                var key = storageKeyFactory(index, file);
                // The recorded key is the one the provider returns, and that key is what the
                // rollback deletes.
                var storedKey = await storageProvider.UploadAsync(
                    file.Content,
                    key,
                    file.ContentType,
                    metadataFactory(index, file),
                    cancellationToken
                );

                uploadedFiles.Add(
                    new UploadedFile(
                        file.FileName,
                        file.ContentType,
                        storedKey,
                        null
                    )
                );
            }

            // The commit runs only after every file is stored, and the callback receives the
            // transaction's own cancellation token.
            return await unitOfWork.ExecuteInTransactionAsync(
                transactionCancellationToken => commitMetadata(uploadedFiles, transactionCancellationToken),
                cancellationToken
            );
        }
        catch
        {
            foreach (var uploaded in uploadedFiles)
            {
                if (uploaded.StorageKey is not null)
                {
                    // Cleanup uses CancellationToken.None so that a cancelled request still
                    // removes its stored files. In-memory entries have no key and are skipped.
                    await storageProvider.DeleteIfExistsAsync(uploaded.StorageKey, CancellationToken.None);
                }
            }

            throw;
        }
    }

    private static async Task<byte[]> ReadAllBytesAsync(
        Stream content,
        CancellationToken cancellationToken
    )
    {
        using var buffer = new MemoryStream();
        await content.CopyToAsync(buffer, cancellationToken);
        return buffer.ToArray();
    }
}
