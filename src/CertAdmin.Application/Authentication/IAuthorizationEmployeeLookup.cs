/*
 * Declares an asynchronous lookup that returns a read-only list of AuthorizationEmployee
 * candidates for one normalized email, so the result can hold zero, one or several entries.
 */
namespace CertAdmin.Application.Authentication;

public interface IAuthorizationEmployeeLookup
{
    Task<IReadOnlyList<AuthorizationEmployee>> LoadCandidatesByNormalizedEmailAsync(
        string normalizedEmail,
        CancellationToken cancellationToken = default);
}
