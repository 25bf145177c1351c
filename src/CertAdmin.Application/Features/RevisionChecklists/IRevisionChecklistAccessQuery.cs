/*
 * Contract for permission checks on revision checklists: each method takes the id of one kind of
 * item plus a RevisionPortfolioAccess and answers with a bool.
 */
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistAccessQuery
{
    /// <summary>
    /// Creation is the only check keyed by approval id; the write checks take the id of an existing
    /// checklist, task or section.
    /// </summary>
    Task<bool> CanCreateForApprovalAsync(
        int approvalId,
        RevisionPortfolioAccess access,
        CancellationToken cancellationToken = default);

    Task<bool> CanWriteChecklistAsync(
        int checklistId,
        RevisionPortfolioAccess access,
        CancellationToken cancellationToken = default);

    Task<bool> CanWriteTaskAsync(
        int taskId,
        RevisionPortfolioAccess access,
        CancellationToken cancellationToken = default);

    Task<bool> CanWriteSectionAsync(
        int sectionId,
        RevisionPortfolioAccess access,
        CancellationToken cancellationToken = default);
}
