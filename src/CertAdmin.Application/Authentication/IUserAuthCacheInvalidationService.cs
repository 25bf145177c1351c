/*
 * Declares reading the current token by normalized email and an invalidation that takes an email
 * and a reason; both return a token string asynchronously.
 */
namespace CertAdmin.Application.Authentication;

public interface IUserAuthCacheInvalidationService
{
    Task<string> GetCurrentTokenAsync(
        string normalizedEmail,
        CancellationToken cancellationToken = default);

    Task<string> InvalidateAsync(string email, string reason, CancellationToken cancellationToken = default);
}
