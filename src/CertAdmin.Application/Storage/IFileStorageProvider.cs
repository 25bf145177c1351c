/*
 * Storage backend contract for uploading, downloading and deleting by storage key, with
 * IsConfigured exposed as a property that callers can read before using the other members.
 */
namespace CertAdmin.Application.Storage;

public interface IFileStorageProvider
{
    bool IsConfigured { get; }

    /// <summary>
    /// Returns a string; metadata and the cancellation token default to null and default.
    /// </summary>
    Task<string> UploadAsync(
        Stream stream,
        string storageKey,
        string? contentType,
        IDictionary<string, string>? metadata = null,
        CancellationToken cancellationToken = default);

    Task<Stream> DownloadAsync(
        string storageKey,
        CancellationToken cancellationToken = default);

    Task DeleteIfExistsAsync(
        string storageKey,
        CancellationToken cancellationToken = default);
}
