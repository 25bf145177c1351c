/*
 * Creates a revision portfolio message with the given text on an approval, within a query scope,
 * and returns it as a DTO.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalRevisionPortfolioMessageRepository
{
    Task<ProductApprovalRevisionPortfolioMessageDto> CreateProductApprovalRevisionPortfolioMessageAsync(
        int approvalId,
        string text,
        RevisionPortfolioQueryScope scope,
        CancellationToken cancellationToken = default);
}
