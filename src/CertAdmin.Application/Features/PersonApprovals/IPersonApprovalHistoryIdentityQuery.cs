/*
 * Maps a person approval id to its certified person id, or null.
 */
namespace CertAdmin.Application.Features.PersonApprovals;

public interface IPersonApprovalHistoryIdentityQuery
{
    Task<int?> GetCertifiedPersonIdAsync(
        int personApprovalId,
        CancellationToken cancellationToken = default);
}
