/*
 * Lists the published documents linked to one product approval, using the Documents feature's DTO.
 */
using CertAdmin.Application.Features.Documents;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalPublishedDocumentsQuery
{
    Task<List<PublishedDocumentDto>> GetPublishedDocumentsAsync(int productApprovalId,
        CancellationToken cancellationToken);
}
