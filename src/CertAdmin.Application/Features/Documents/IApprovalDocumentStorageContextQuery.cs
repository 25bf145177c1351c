/*
 * Fetches the document storage context for one approval, by approval id.
 */
namespace CertAdmin.Application.Features.Documents;

public interface IApprovalDocumentStorageContextQuery
{
    Task<ApprovalDocumentStorageContext> GetAsync(int approvalId, CancellationToken cancellationToken);
}
