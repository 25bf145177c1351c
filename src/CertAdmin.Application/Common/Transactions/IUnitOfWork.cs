namespace CertAdmin.Application.Common.Transactions;

/// <summary>
/// Coordinates transaction scopes for commands that save changes through an explicit persistence boundary.
/// </summary>
public interface IUnitOfWork
{
    /// <summary>
    /// Runs the operation inside one transaction and returns its result. The token is passed
    /// through to the operation.
    /// </summary>
    Task<TResult> ExecuteInTransactionAsync<TResult>(
        Func<CancellationToken, Task<TResult>> operation,
        CancellationToken cancellationToken);
}
