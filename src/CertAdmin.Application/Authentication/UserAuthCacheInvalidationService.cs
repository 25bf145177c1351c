using System.Collections.Concurrent;

namespace CertAdmin.Application.Authentication;

/// <summary>
/// Keeps the current authorization cache token of each user (by normalized e-mail). Invalidating a user
/// gives the e-mail a new token, so entries cached under the old one are no longer found.
/// </summary>
public sealed class UserAuthCacheInvalidationService : IUserAuthCacheInvalidationService
{
    private readonly ConcurrentDictionary<string, string> tokens = new(StringComparer.Ordinal);

    public Task<string> GetCurrentTokenAsync(string normalizedEmail, CancellationToken cancellationToken = default)
    {
        var key = EmailAddressNormalizer.Normalize(normalizedEmail) ?? string.Empty;
        return Task.FromResult(tokens.GetOrAdd(key, _ => NewToken()));
    }

    public Task<string> InvalidateAsync(string email, string reason, CancellationToken cancellationToken = default)
    {
        var key = EmailAddressNormalizer.Normalize(email);
        if (key is null)
        {
            return Task.FromResult(string.Empty);
        }

        var token = NewToken();
        tokens[key] = token;
        return Task.FromResult(token);
    }

    private static string NewToken() => Guid.NewGuid().ToString("N");
}
