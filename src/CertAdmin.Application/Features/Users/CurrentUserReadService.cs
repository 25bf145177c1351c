/*
 * Reads the signed-in user's employee record and role names, and wraps each answer in a result
 * that holds the outcome and, when authorization data could not be loaded, the exception that
 * caused it. Both read methods first resolve the current employee, and a failed resolution is
 * passed on as the same failure retyped to the requested value. An
 * AuthorizationDataUnavailableException thrown during the reads becomes a service-unavailable
 * outcome with a fixed message instead of reaching the caller.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Users;

public sealed class CurrentUserReadService
{
    private readonly ICurrentUserEmployeeQuery currentUserEmployeeQuery;
    private readonly ICurrentEmployeeResolver currentEmployeeResolver;

    private const string AuthorizationUnavailableMessage =
        "Authorization data is temporarily unavailable.";

    public CurrentUserReadService(
        ICurrentUserEmployeeQuery currentUserEmployeeQuery,
        ICurrentEmployeeResolver currentEmployeeResolver)
    {
        this.currentUserEmployeeQuery = currentUserEmployeeQuery;
        this.currentEmployeeResolver = currentEmployeeResolver;
    }

    public async Task<CurrentUserReadResult<CurrentUserEmployee>> GetEmployeeAsync(
        CancellationToken cancellationToken = default)
    {
        try
        {
            var lookup = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
            // The resolver's failure object is reused and only the Result type argument changes,
            // so callers see the original failure details.
            if (lookup is Result<CurrentEmployeeResolution>.Failed failedLookup)
            {
                return new CurrentUserReadResult<CurrentUserEmployee>(
                    new Result<CurrentUserEmployee>.Failed(failedLookup.Failure));
            }

            var currentEmployee = lookup.Value.Employee;
            // A resolution without an employee still counts as success here, carrying a
            // CurrentUserEmployee whose Employee is null rather than a not-found outcome.
            if (currentEmployee is null)
            {
                return CurrentUserReadResult.Success(new CurrentUserEmployee(null));
            }

            // The resolution supplies only the id. The returned record comes from a separate
            // active-employee lookup, and whatever that lookup returns is wrapped as success.
            var employee = await currentUserEmployeeQuery.GetActiveEmployeeByIdAsync(
                currentEmployee.EmployeeId,
                cancellationToken);
            return CurrentUserReadResult.Success(new CurrentUserEmployee(employee));
        }
        catch (AuthorizationDataUnavailableException exception)
        {
            return CurrentUserReadResult.AuthorizationUnavailable<CurrentUserEmployee>(
                AuthorizationUnavailableMessage,
                exception);
        }
    }

    public async Task<CurrentUserReadResult<List<string>>> GetRolesAsync(
        CancellationToken cancellationToken = default)
    {
        try
        {
            var lookup = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
            if (lookup is Result<CurrentEmployeeResolution>.Failed failedLookup)
            {
                return new CurrentUserReadResult<List<string>>(
                    new Result<List<string>>.Failed(failedLookup.Failure));
            }

            var currentEmployee = lookup.Value.Employee;
            // Unlike GetEmployeeAsync, both a missing employee and an empty role list give
            // not-found here.
            if (currentEmployee is null || currentEmployee.Roles.Count == 0)
            {
                return CurrentUserReadResult.NotFound<List<string>>("No roles found for user.");
            }

            // ToList hands the caller a new list instead of the resolver's collection.
            return CurrentUserReadResult.Success(currentEmployee.Roles.ToList());
        }
        catch (AuthorizationDataUnavailableException exception)
        {
            return CurrentUserReadResult.AuthorizationUnavailable<List<string>>(
                AuthorizationUnavailableMessage,
                exception);
        }
    }
}

public sealed record CurrentUserEmployee(
    Employees.EmployeeListDto? Employee);

public static class CurrentUserReadResult
{
    public static CurrentUserReadResult<T> Success<T>(T value) =>
        new(Common.Results.Result.Success(value));

    public static CurrentUserReadResult<T> NotFound<T>(string detail) =>
        new(Common.Results.Result.NotFound<T>(detail));

    public static CurrentUserReadResult<T> AuthorizationUnavailable<T>(
        string detail,
        AuthorizationDataUnavailableException exception) =>
        new(Common.Results.Result.ServiceUnavailable<T>(detail), exception);
}

/// <summary>
/// UnavailableException is set only by the AuthorizationUnavailable factory, so callers can log or
/// rethrow the original cause.
/// </summary>
public sealed record CurrentUserReadResult<T>(
    Result<T> Outcome,
    AuthorizationDataUnavailableException? UnavailableException = null);
