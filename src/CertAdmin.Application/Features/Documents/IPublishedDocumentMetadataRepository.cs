/*
 * Takes the file metadata for one approval plus a publish flag, and returns a read-only list of
 * strings.
 */
namespace CertAdmin.Application.Features.Documents;

public interface IPublishedDocumentMetadataRepository
{
    Task<IReadOnlyList<string>> PublishAsync(
        int approvalId,
        IReadOnlyList<PublishDownloadDocumentMetadata> files,
        bool publish,
        CancellationToken cancellationToken);
}
