/*
 * Reads one project manager's follow-up overview for a single year, and one follow-up's details,
 * which may be null.
 */
namespace CertAdmin.Application.Features.FollowUps;

public interface IFollowUpQuery
{
    Task<List<FollowUpOverviewRowDto>> GetOverviewForManagerAsync(
        int projectManagerId,
        int year,
        CancellationToken cancellationToken = default);

    Task<FollowUpDetailsDto?> GetFollowUpAsync(int id, CancellationToken cancellationToken = default);
}
