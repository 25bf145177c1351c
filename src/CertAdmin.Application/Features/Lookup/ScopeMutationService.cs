using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Lookup;

/// <summary>
/// Command service for scope mutations.
/// </summary>
public sealed class ScopeMutationService
{
    /// <summary>
    /// This text is what users see on the conflict. The machine-readable signal is the
    /// "scope_in_use" code sent beside it, so clients can branch on the code and the wording can
    /// change.
    /// </summary>
    private const string ScopeInUseMessage =
        "Kan ikke slette omfang som er i bruk av personsertifikater";

    /// <summary>
    /// Persistence and the in-use check both live behind this repository. This service only maps
    /// their outcomes to Results.
    /// </summary>
    private readonly IScopeRepository repository;

    /// <summary>Initializes a new instance of the <see cref="ScopeMutationService"/> class.</summary>
    /// <param name="repository">The scope persistence boundary.</param>
    public ScopeMutationService(IScopeRepository repository) => this.repository = repository;

    /// <summary>Creates a scope.</summary>
    /// <param name="scope">The parsed creation request.</param>
    /// <param name="cancellationToken">The request lifecycle token.</param>
    /// <returns>The created scope as an OK result.</returns>
    public async Task<Result<ScopeDto>> CreateAsync(ScopeCreateDto scope, CancellationToken cancellationToken) =>
        Result.Success(await this.repository.CreateAsync(scope, cancellationToken));

    /// <summary>Deletes a scope, mapping the hard-in-use guard to a stable conflict.</summary>
    /// <param name="scopeId">Path scope id.</param>
    /// <param name="cancellationToken">The request lifecycle token.</param>
    public async Task<Result> DeleteAsync(int scopeId, CancellationToken cancellationToken) =>
        await this.repository.DeleteAsync(scopeId, cancellationToken) switch
        {
            ScopeDeleteOutcome.Deleted => Result.Success(),
            ScopeDeleteOutcome.NotFound => Result.NotFound(),
            ScopeDeleteOutcome.InUse => Result.Conflict(
                ScopeInUseMessage,
                new Dictionary<string, object> { ["code"] = "scope_in_use" }),
            _ => throw new InvalidOperationException(
                "Unexpected scope deletion outcome."),
        };
}
