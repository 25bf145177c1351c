/*
 * Read contract for revision checklists: a list whose filter may be null, a single checklist by id
 * with a nullable result, and existence checks by id for product and person approvals.
 */
namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistQuery
{
    Task<List<RevisionChecklistDto>> GetRevisionChecklistsAsync(
        RevisionChecklistFilterDto? filter = null,
        CancellationToken cancellationToken = default);

    Task<bool> ProductApprovalExistsAsync(
        int approvalId,
        CancellationToken cancellationToken = default);

    Task<bool> PersonApprovalExistsAsync(
        int approvalId,
        CancellationToken cancellationToken = default);

    Task<RevisionChecklistDto?> GetRevisionChecklistAsync(
        int id,
        CancellationToken cancellationToken = default);
}
