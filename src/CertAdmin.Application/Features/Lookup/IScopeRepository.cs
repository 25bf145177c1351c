/*
 * Scope create and delete. Deletion reports Deleted, NotFound or InUse rather than a boolean, and
 * the in-use case has a string error code.
 */
namespace CertAdmin.Application.Features.Lookup;

public enum ScopeDeleteOutcome
{
    Deleted,
    NotFound,
    InUse
}

public static class ScopeMutationErrorCodes
{
    public const string InUse = "scope_in_use";
}

public interface IScopeRepository
{
    Task<ScopeDto> CreateAsync(ScopeCreateDto scope, CancellationToken cancellationToken);
    Task<ScopeDeleteOutcome> DeleteAsync(int scopeId, CancellationToken cancellationToken);
}
