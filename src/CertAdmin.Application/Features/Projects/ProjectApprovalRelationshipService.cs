/*
 * Wraps a relationship query that returns one page of product approvals for a project plus a total
 * row count, and turns each result into a paged lookup page. Both service methods pass id, page
 * and page size straight to the query and then to ProjectPagedLookupPage.Create, so the query does
 * the paging and only the page count is worked out here.
 */
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.Projects;

public sealed record ProjectApprovalRelationshipPageData(
    List<ProductApprovalForProjectDto> Items,
    int TotalCount);

public sealed record ProjectApprovalCounts(
    int InitialApprovalsCount,
    int ControlApprovalsCount,
    int CombinedCount);

public sealed record ProjectManagerFact(bool? FormerEmployee);

public sealed class ProjectApprovalRelationshipService
{
    private IProjectApprovalRelationshipQuery _relationshipQuery;

    public ProjectApprovalRelationshipService(IProjectApprovalRelationshipQuery relationshipQuery)
    {
        _relationshipQuery = relationshipQuery;
    }

    /// <summary>
    /// The type filter may be null and is passed to the query unchanged.
    /// </summary>
    public async Task<ProjectPagedLookupPage<ProductApprovalForProjectDto>> GetProductApprovalsForProjectPageAsync(
        int id,
        string? type,
        int page,
        int pageSize,
        CancellationToken cancellationToken)
    {
        var query = await _relationshipQuery.GetProductApprovalsForProjectPageAsync(id, type, page, pageSize, cancellationToken);
        return ProjectPagedLookupPage.Create(query.Items, query.TotalCount, page, pageSize);
    }
    
    public async Task<ProjectPagedLookupPage<ProductApprovalForProjectDto>> GetInitialProjectApprovalsPageAsync(
        int id,
        int page,
        int pageSize,
        CancellationToken cancellationToken)
    {
        var query = await _relationshipQuery.GetInitialProjectApprovalsPageAsync(id, page, pageSize, cancellationToken);
        return ProjectPagedLookupPage.Create(query.Items, query.TotalCount, page, pageSize);
    }
}

public static class ProjectPagedLookupPage
{
    public static ProjectPagedLookupPage<T> Create<T>(List<T> items, int totalCount, int page, int pageSize)
    {
        // The page count rounds up, so a partial last page still counts: 45 rows at page size 20
        // gives 2.25, which becomes 3 pages, and 0 rows gives 0 pages.
        var totalPages = (int)Math.Ceiling(totalCount / (double)pageSize);
        return new ProjectPagedLookupPage<T>(items, totalCount, totalPages, page);
    }
}
