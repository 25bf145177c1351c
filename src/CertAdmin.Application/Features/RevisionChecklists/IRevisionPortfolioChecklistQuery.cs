/*
 * Read contract returning an approval's context, its existing checklist, and the five-year
 * template for an approval type, each as a nullable result.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionPortfolioChecklistQuery
{
    Task<RevisionPortfolioApprovalContext?> GetApprovalContextAsync(
        int approvalId,
        CancellationToken cancellationToken = default);

    Task<RevisionChecklistDto?> GetExistingChecklistAsync(
        int approvalId,
        CancellationToken cancellationToken = default);

    Task<RevisionChecklistTemplateDto?> GetFiveYearTemplateAsync(
        ApprovalTypeId approvalTypeId,
        CancellationToken cancellationToken = default);
}
