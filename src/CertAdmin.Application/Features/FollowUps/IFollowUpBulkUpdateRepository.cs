/*
 * Returns domain FollowUp entities for a set of ids, not DTOs, and saving is a separate, later
 * call.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.FollowUps;

public interface IFollowUpBulkUpdateRepository
{
    Task<IReadOnlyList<FollowUp>> GetForUpdateAsync(
        IReadOnlyCollection<int> followUpIds,
        CancellationToken cancellationToken = default);

    Task SaveChangesAsync(CancellationToken cancellationToken = default);
}
