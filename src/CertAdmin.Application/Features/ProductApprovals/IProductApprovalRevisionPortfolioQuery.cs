/*
 * Revision portfolio reads. One call returns a list filtered by parameters and scope, one returns
 * a single row for an approval id, and one checks access to an approval at a given
 * RevisionPortfolioAccess level.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalRevisionPortfolioQuery
{
    Task<List<ProductApprovalRevisionPortfolioListDto>> GetProductApprovalRevisionPortfolioAsync(
        ProductApprovalRevisionPortfolioParams parameters,
        RevisionPortfolioQueryScope scope,
        CancellationToken cancellationToken = default);
    Task<ProductApprovalRevisionPortfolioListDto> GetProductApprovalRevisionPortfolioRowAsync(int approvalId, CancellationToken cancellationToken = default);
    Task<RevisionPortfolioApprovalAccessResult> GetRevisionPortfolioApprovalAccessAsync(int approvalId, RevisionPortfolioAccess access, CancellationToken cancellationToken = default);
}
