/*
 * Returns manager email strings keyed by control project id, for a whole collection of ids in one
 * call.
 */
namespace CertAdmin.Application.Features.Notifications;

public interface IControlProjectManagerEmailQuery
{
    Task<Dictionary<int, string>> GetByProjectIdsAsync(
        IReadOnlyCollection<int> controlProjectIds,
        CancellationToken cancellationToken = default);
}
