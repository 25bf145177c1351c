/*
 * Deletes a published document by id and reports the outcome as a Result. The caller passes
 * whether storage is available.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Documents;

public interface IPublishedDocumentDeletionRepository
{
    Task<Result<PublishedDocumentDeletion>> DeleteAsync(int id, bool storageAvailable, CancellationToken cancellationToken);
}
