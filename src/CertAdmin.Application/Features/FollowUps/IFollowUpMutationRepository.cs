/*
 * Single follow-up writes: load an entity for update, or add or remove one synchronously, then
 * call SaveChangesAsync.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.FollowUps;

public interface IFollowUpMutationRepository
{
    Task<FollowUp> GetForUpdateAsync(int id, CancellationToken cancellationToken = default);

    void Add(FollowUp followUp);

    void Remove(FollowUp followUp);

    Task SaveChangesAsync(CancellationToken cancellationToken = default);
}
