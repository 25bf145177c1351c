/*
 * Clears cached authentication data for employee email addresses through the injected invalidation
 * service. One helper handles a single current address. The other handles an address change,
 * clearing the previous address first and then the new one.
 */
using CertAdmin.Application.Authentication;

namespace CertAdmin.Application.Features.Employees;

internal static class EmployeeAuthCacheInvalidation
{
    public static Task InvalidateCurrentEmailAsync(
        IUserAuthCacheInvalidationService authCacheInvalidationService,
        string? email,
        string reason,
        CancellationToken cancellationToken)
    {
        // A null, empty or whitespace address has nothing to clear, so the service is not called.
        if (string.IsNullOrWhiteSpace(email))
        {
            return Task.CompletedTask;
        }

        return authCacheInvalidationService.InvalidateAsync(email, reason, cancellationToken);
    }

    public static async Task InvalidateChangedEmailsAsync(
        IUserAuthCacheInvalidationService authCacheInvalidationService,
        string? previousEmail,
        string? currentEmail,
        string previousReason,
        string currentReason,
        CancellationToken cancellationToken)
    {
        // Normalized forms are used only for the decisions below. The service still receives the
        // raw strings.
        var normalizedPrevious = EmailAddressNormalizer.Normalize(previousEmail);
        var normalizedCurrent = EmailAddressNormalizer.Normalize(currentEmail);

        if (normalizedPrevious is not null)
        {
            // Runs whenever the previous address normalizes to a value, even if it is unchanged.
            // This keeps the old entry from surviving an edit.
            await authCacheInvalidationService.InvalidateAsync(previousEmail!, previousReason, cancellationToken);
        }

        // Equal normalized forms mean the same address, so a second call is skipped and an
        // unchanged email is invalidated only once.
        if (normalizedCurrent is null || string.Equals(normalizedPrevious, normalizedCurrent, StringComparison.Ordinal))
        {
            return;
        }

        await authCacheInvalidationService.InvalidateAsync(currentEmail!, currentReason, cancellationToken);
    }
}
