namespace CertAdmin.Application.Features.Documents;

/// <summary>
/// Canonical persisted metadata and bytes for a newly published downloadable attachment.
/// </summary>
public sealed record PublishedDocumentData(
    string StorageKey,
    byte[] FileData);
