/*
 * Resolves the current employee, and the default ResolveCurrentEmployeeResultAsync wraps the
 * awaited context in a successful CurrentEmployeeResolution, so implementers need supply only
 * ResolveCurrentEmployeeAsync.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Authentication;

public interface ICurrentEmployeeResolver
{
    Task<CurrentEmployeeContext> ResolveCurrentEmployeeAsync(CancellationToken cancellationToken = default);

    public async Task<Result<CurrentEmployeeResolution>> ResolveCurrentEmployeeResultAsync(
        CancellationToken cancellationToken = default)
    {
        return Result.Success(new CurrentEmployeeResolution(
            await ResolveCurrentEmployeeAsync(cancellationToken)));
    }
}
