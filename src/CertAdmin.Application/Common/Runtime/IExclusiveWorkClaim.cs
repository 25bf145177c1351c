/*
 * Declares an attempt to claim named work, returning a nullable IAsyncDisposable handle that the
 * caller owns and disposes.
 */
namespace CertAdmin.Application.Common.Runtime;

public interface IExclusiveWorkClaim
{
    Task<IAsyncDisposable?> TryClaimAsync(string workName, CancellationToken cancellationToken = default);
}
