/*
 * Looks up one internal file reference by application id and attachment id within a read access
 * scope; the return type is nullable.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.FollowUp;

public interface IApplicationInternalFileQuery
{
    Task<InternalApplicationFileReference?> GetAsync(
        Guid applicationId,
        Guid attachmentId,
        ApplicationReadAccessScope scope,
        CancellationToken cancellationToken);
}
