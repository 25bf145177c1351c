/*
 * Declares file lookups that each take an ApplicationReadAccessScope: an attachment by submission
 * and attachment ids, and a contract path by application id. Either lookup may return null.
 */
namespace CertAdmin.Application.Features.Applications;

public interface IApplicationFileReferenceQuery
{
    Task<ApplicationFileReference?> GetAttachmentAsync(
        Guid submissionId,
        Guid attachmentId,
        ApplicationReadAccessScope accessScope,
        CancellationToken cancellationToken = default);

    Task<string?> GetContractPathAsync(
        Guid id,
        ApplicationReadAccessScope accessScope,
        CancellationToken cancellationToken = default);
}
