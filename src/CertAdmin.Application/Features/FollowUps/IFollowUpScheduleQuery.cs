/*
 * Gets the state for creating all follow-ups of one project manager in one year.
 */
namespace CertAdmin.Application.Features.FollowUps;

public interface IFollowUpScheduleQuery
{
    Task<FollowUpCreateAllState> GetCreateAllStateAsync(
        int projectManagerId,
        int year,
        CancellationToken cancellationToken = default);
}
