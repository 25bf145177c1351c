/*
 * Returns the document list for one approval, by approval id.
 */
namespace CertAdmin.Application.Features.Documents;

public interface IApprovalDocumentListQuery
{
    Task<List<DocumentListDto>> GetAsync(int approvalId, CancellationToken cancellationToken);
}
