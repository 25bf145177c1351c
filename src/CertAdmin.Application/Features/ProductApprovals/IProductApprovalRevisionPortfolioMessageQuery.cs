/*
 * Reads the revision portfolio messages for one approval id. The cancellation token is optional.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalRevisionPortfolioMessageQuery
{
    Task<List<ProductApprovalRevisionPortfolioMessageDto>> GetProductApprovalRevisionPortfolioMessagesAsync(int approvalId, CancellationToken cancellationToken = default);
}
