/*
 * Passes a request to drop a user's cached authorization data, keyed by normalized email, to the
 * injected invalidation service, always tagged with a fixed reason that marks it as a manual
 * endpoint call.
 */
using CertAdmin.Application.Authentication;

namespace CertAdmin.Application.Features.Users;

public sealed class CurrentUserAuthCacheInvalidationService
{
    private readonly IUserAuthCacheInvalidationService authCacheInvalidationService;

    private const string ManualEndpointReason = "manual-endpoint";

    public CurrentUserAuthCacheInvalidationService(
        IUserAuthCacheInvalidationService authCacheInvalidationService)
    {
        this.authCacheInvalidationService = authCacheInvalidationService;
    }

    public async Task InvalidateAsync(
        string? normalizedEmail,
        CancellationToken cancellationToken = default)
    {
        // The email goes through unchanged, including null.
        await authCacheInvalidationService.InvalidateAsync(
            normalizedEmail,
            ManualEndpointReason,
            cancellationToken);
    }
}
