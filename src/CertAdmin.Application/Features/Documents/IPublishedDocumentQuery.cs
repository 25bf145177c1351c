/*
 * Looks up a published document's data by approval id and file name.
 */
namespace CertAdmin.Application.Features.Documents;

public interface IPublishedDocumentQuery
{
    Task<PublishedDocumentData> GetAsync(int approvalId, string fileName, CancellationToken cancellationToken);
}
