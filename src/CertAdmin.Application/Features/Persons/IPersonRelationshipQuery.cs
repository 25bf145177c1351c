/*
 * Lookups keyed by person id: product approvals where the person is holder, holder contact or
 * manager, and the projects the person manages. Results come back as simple DTOs from the product
 * approval and project features.
 */
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.Projects;

namespace CertAdmin.Application.Features.Persons;

public interface IPersonRelationshipQuery
{
    Task<List<ProductApprovalSimpleDto>> GetProductApprovalsForHolderAsync(
        int id,
        CancellationToken cancellationToken);

    Task<List<ProductApprovalSimpleDto>> GetProductApprovalsForHolderContactAsync(
        int id,
        CancellationToken cancellationToken);

    Task<List<ProductApprovalSimpleDto>> GetProductApprovalsForManagerAsync(
        int id,
        CancellationToken cancellationToken);

    Task<List<ProjectSimpleDto>> GetProjectsForManagerAsync(
        int id,
        CancellationToken cancellationToken);
}
