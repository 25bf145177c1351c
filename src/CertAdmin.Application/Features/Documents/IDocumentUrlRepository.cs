/*
 * Publishes an absolute URL for one approval and returns no value.
 */
namespace CertAdmin.Application.Features.Documents;

public interface IDocumentUrlRepository
{
    Task PublishAsync(int approvalId, string absoluteUrl, CancellationToken cancellationToken);
}
