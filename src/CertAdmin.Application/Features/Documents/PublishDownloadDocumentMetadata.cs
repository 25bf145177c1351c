namespace CertAdmin.Application.Features.Documents;

/// <summary>
/// Serializable download attachment metadata and bytes, with <see cref="StorageKey" />
/// holding the relative path to the canonical persisted file.
/// </summary>
public sealed record PublishDownloadDocumentMetadata(
    string FileName,
    string StorageKey,
    byte[] FileData);
