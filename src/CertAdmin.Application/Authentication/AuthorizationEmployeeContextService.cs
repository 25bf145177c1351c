/*
 * Resolves the employee context for a normalized e-mail. A cache hit under the e-mail and the
 * current token is returned at once. Otherwise the lookup's candidates are loaded, and the first
 * one not flagged as former is cached and returned. Callers get the token from GetCacheTokenAsync
 * first; invalidation issues a new token, so older entries miss.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Authentication;

/// <summary>
/// Resolves the signed-in user's employee and roles from the normalized e-mail, cached per cache token.
/// </summary>
public sealed class AuthorizationEmployeeContextService(
    IAuthorizationEmployeeLookup lookup,
    IAuthorizationEmployeeCache cache,
    IUserAuthCacheInvalidationService cacheInvalidation) : IAuthorizationEmployeeContextService
{
    public Task<string> GetCacheTokenAsync(string normalizedEmail, CancellationToken cancellationToken = default) =>
        cacheInvalidation.GetCurrentTokenAsync(normalizedEmail, cancellationToken);

    public async Task<Result<AuthorizationEmployeeContext>> ResolveAsync(
        string normalizedEmail,
        string cacheToken,
        CancellationToken cancellationToken = default)
    {
        if (cache.TryGet(normalizedEmail, cacheToken, out var cached))
        {
            return Result.Success(ToContext(cached));
        }

        IReadOnlyList<AuthorizationEmployee> candidates;
        try
        {
            candidates = await lookup.LoadCandidatesByNormalizedEmailAsync(normalizedEmail, cancellationToken);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Only a cancellation by this call's own token becomes a failure; any other exception
            // from the lookup propagates to the caller.
            return AuthorizationEmployeeContextFailures.ClientCanceled(normalizedEmail, cacheToken);
        }

        var employee = candidates.FirstOrDefault(candidate => !AuthorizationEmployeeRoles.IsFormerEmployee(candidate));
        if (employee is null)
        {
            // No candidates means the e-mail is unknown; candidates that are all former employees
            // give the other reason.
            return AuthorizationEmployeeContextFailures.Unauthorized(
                normalizedEmail,
                cacheToken,
                candidates.Count == 0
                    ? AuthorizationEmployeeUnauthorizedReason.EmployeeNotFound
                    : AuthorizationEmployeeUnauthorizedReason.FormerEmployee);
        }

        // Only successes are cached, so a refused e-mail is looked up again on every call.
        cache.Store(normalizedEmail, cacheToken, employee);
        return Result.Success(ToContext(employee));
    }

    private static AuthorizationEmployeeContext ToContext(AuthorizationEmployee employee) =>
        new(employee, AuthorizationEmployeeRoles.GetRoleNames(employee));
}
