/*
 * Reads the approvals related to a project. It has list and paged variants by relationship type
 * string, list and paged variants for initial approvals, and relation counts. The paged calls take
 * page and pageSize.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.Projects;

public interface IProjectApprovalRelationshipQuery
{
    Task<List<ProductApprovalForProjectDto>> GetProductApprovalsForProjectAsync(int id, string type,
        CancellationToken cancellationToken);

    Task<ProjectApprovalRelationshipPageData> GetProductApprovalsForProjectPageAsync(int id, string type, int page,
        int pageSize, CancellationToken cancellationToken);

    Task<List<ProductApprovalForProjectDto>> GetInitialProjectApprovalsAsync(int id,
        CancellationToken cancellationToken);

    Task<ProjectApprovalRelationshipPageData> GetInitialProjectApprovalsPageAsync(int id, int page, int pageSize,
        CancellationToken cancellationToken);

    Task<ProjectApprovalCounts> GetProjectApprovalCountsAsync(int id, CancellationToken cancellationToken);
}
