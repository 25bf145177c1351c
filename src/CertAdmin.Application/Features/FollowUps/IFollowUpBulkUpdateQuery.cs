/*
 * Reads for bulk follow-up updates: whether an officer exists, where the officer id is nullable,
 * and the references for the given type ids and an optional result id.
 */
namespace CertAdmin.Application.Features.FollowUps;

public interface IFollowUpBulkUpdateQuery
{
    Task<bool> OfficerExistsAsync(int? officerId, CancellationToken cancellationToken = default);

    Task<FollowUpBulkUpdateReferences> GetReferencesAsync(
        IReadOnlyCollection<int> followUpTypeIds,
        int? resultId,
        CancellationToken cancellationToken = default);
}
