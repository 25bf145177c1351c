/*
 * Packs the normalized email, cache token and unauthorized reason into a failure's extension
 * dictionary so that callers holding a ResultFailure can read them back. Unauthorized and
 * ClientCanceled both build their extensions through BuildExtensions. The Get methods read the
 * same keys and fall back to None or an empty string when a key is missing or holds another type.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Authentication;

/// <summary>
/// Builds cache-token-aware authorization-context lookup failures.
/// </summary>
public static class AuthorizationEmployeeContextFailures
{
    /// <summary>
    /// BuildExtensions and the readers share these three keys, so renaming one breaks the round
    /// trip between writing and reading.
    /// </summary>
    private const string UnauthorizedReasonKey = "authorizationEmployeeReason";
    private const string NormalizedEmailKey = "normalizedEmail";
    private const string CacheTokenKey = "cacheToken";

    /// <summary>
    /// Creates an unauthorized lookup failure.
    /// </summary>
    public static Result<AuthorizationEmployeeContext> Unauthorized(
        string normalizedEmail,
        string cacheToken,
        AuthorizationEmployeeUnauthorizedReason reason)
    {
        return Result.Unauthorized<AuthorizationEmployeeContext>(
            "Authentication is required.",
            BuildExtensions(normalizedEmail, cacheToken, reason));
    }

    /// <summary>
    /// Creates a client-canceled lookup failure.
    /// </summary>
    public static Result<AuthorizationEmployeeContext> ClientCanceled(
        string normalizedEmail,
        string cacheToken)
    {
        // Client cancellation stores the reason None, so GetUnauthorizedReason also reports None
        // for these failures.
        return Result.ClientCanceled<AuthorizationEmployeeContext>(
            "The client closed the request.",
            BuildExtensions(normalizedEmail, cacheToken, AuthorizationEmployeeUnauthorizedReason.None));
    }

    /// <summary>
    /// Reads the controlled unauthorized reason from a lookup failure.
    /// </summary>
    public static AuthorizationEmployeeUnauthorizedReason GetUnauthorizedReason(ResultFailure failure)
    {
        // The type pattern rejects a null value, or a value of a different type, stored under the
        // key.
        if (failure.Extensions.TryGetValue(UnauthorizedReasonKey, out object? reason) &&
            reason is AuthorizationEmployeeUnauthorizedReason authorizationReason)
        {
            return authorizationReason;
        }

        return AuthorizationEmployeeUnauthorizedReason.None;
    }

    /// <summary>
    /// Reads the normalized subject-claim value from a lookup failure.
    /// </summary>
    public static string GetNormalizedEmail(ResultFailure failure)
    {
        // Returns an empty string rather than null when the email is absent or is not a string.
        return failure.Extensions.TryGetValue(NormalizedEmailKey, out object? email) &&
            email is string normalizedEmail
                ? normalizedEmail
                : string.Empty;
    }

    private static Dictionary<string, object?> BuildExtensions(
        string normalizedEmail,
        string cacheToken,
        AuthorizationEmployeeUnauthorizedReason reason)
    {
        return new Dictionary<string, object?>
        {
            [NormalizedEmailKey] = normalizedEmail,
            [CacheTokenKey] = cacheToken,
            [UnauthorizedReasonKey] = reason
        };
    }
}
