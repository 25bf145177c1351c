/*
 * Bulk creation as two calls: the synchronous AddRange takes the follow-ups, and SaveChangesAsync
 * is called afterward.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.FollowUps;

public interface IFollowUpBulkCreationRepository
{
    void AddRange(IReadOnlyCollection<FollowUp> followUps);

    Task SaveChangesAsync(CancellationToken cancellationToken = default);
}
