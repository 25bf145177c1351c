/*
 * Resolves the follow-up reference state for a request object. The result may be null.
 */
namespace CertAdmin.Application.Features.FollowUps;

public interface IFollowUpReferenceQuery
{
    Task<FollowUpReferenceState?> GetReferenceStateAsync(
        FollowUpReferenceRequest request,
        CancellationToken cancellationToken = default);
}
