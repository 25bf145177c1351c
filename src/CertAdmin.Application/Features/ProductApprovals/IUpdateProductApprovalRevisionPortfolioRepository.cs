/*
 * Supports batch revision-portfolio edits. LoadFactsAsync gathers facts for the approvals and the
 * requested project leaders at an access level, and LoadTrackedApprovalsAsync returns entities
 * keyed by id. CanStoreDate tests a date synchronously, SaveChangesAsync commits, and
 * LoadUpdatedRowsAsync reads the affected rows back.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Domain.Model;
using Microsoft.Extensions.Logging;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IUpdateProductApprovalRevisionPortfolioRepository
{
    Task<UpdateProductApprovalRevisionPortfolioFacts> LoadFactsAsync(IReadOnlyCollection<int> approvalIds,
        IReadOnlyCollection<int> requestedProjectLeaderIds, RevisionPortfolioAccess access,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyDictionary<int, ProductApproval>> LoadTrackedApprovalsAsync(IReadOnlyCollection<int> approvalIds,
        CancellationToken cancellationToken = default);

    bool CanStoreDate(DateTime value);
    Task SaveChangesAsync(CancellationToken cancellationToken = default);

    Task<List<ProductApprovalRevisionPortfolioListDto>> LoadUpdatedRowsAsync(IReadOnlyCollection<int> approvalIds,
        CancellationToken cancellationToken = default);
}
