/*
 * Declares a two-step contract: GetCacheTokenAsync returns a token string for a normalized email,
 * and ResolveAsync takes that email and a token and returns an AuthorizationEmployeeContext
 * wrapped in a Result.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Authentication;

public interface IAuthorizationEmployeeContextService
{
    Task<string> GetCacheTokenAsync(string normalizedEmail, CancellationToken cancellationToken = default);

    Task<Result<AuthorizationEmployeeContext>> ResolveAsync(
        string normalizedEmail,
        string cacheToken,
        CancellationToken cancellationToken = default);
}
