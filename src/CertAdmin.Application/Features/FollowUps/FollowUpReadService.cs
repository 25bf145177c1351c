/*
 * Read-side entry point that validates simple inputs before delegating to the follow-up query,
 * wrapping every outcome in a Result value.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.FollowUps;

public sealed class FollowUpReadService(IFollowUpQuery query)
{
    /// <summary>
    /// The manager ID is checked before the year, so when both are invalid only the manager message
    /// is returned.
    /// </summary>
    public async Task<Result<List<FollowUpOverviewRowDto>>> GetOverviewForManagerAsync(int projectManagerId, int year, CancellationToken cancellationToken = default)
    {
        if (projectManagerId <= 0)
        {
            return Result.ValidationFailed<List<FollowUpOverviewRowDto>>("Prosjektleder må være valgt.");
        }

        if (!FollowUpYear.IsValid(year))
        {
            return Result.ValidationFailed<List<FollowUpOverviewRowDto>>("Ugyldig år.");
        }

        var overview = await query.GetOverviewForManagerAsync(projectManagerId, year, cancellationToken);
        return Result.Success(overview);
    }

    public async Task<Result<FollowUpDetailsDto>> GetFollowUpAsync(int id, CancellationToken cancellationToken = default)
    {
        // A null from the query becomes a not-found result instead of a success with no value.
        var followUp = await query.GetFollowUpAsync(id, cancellationToken);
        if (followUp is null)
        {
            return Result.NotFound<FollowUpDetailsDto>($"Fant ikke oppfølging med ID {id}.");
        }

        return Result.Success(followUp);
    }
}

internal static class FollowUpYear
{
    /// <summary>
    /// The range is inclusive: 1900 and 3000 pass, while 1899 and 3001 fail.
    /// </summary>
    internal static bool IsValid(int year) => year is >= 1900 and <= 3000;
}
