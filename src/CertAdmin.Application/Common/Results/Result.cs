/*
 * Builds the outcome values the services return: every operation yields either a Succeeded or a
 * Failed, and each Failed carries one ResultFailure kind. The private constructors leave the
 * nested types as the only subclasses, so callers branch with a type pattern such as is
 * Result<T>.Failed and only then read Value. A failure of one result type is passed on as another
 * by wrapping the same ResultFailure in a new Failed, as the application services do.
 */
namespace CertAdmin.Application.Common.Results;

/// <summary>
/// The outcome of an operation that returns no value: a success, or a failure carrying a <see cref="ResultFailure"/>.
/// </summary>
public abstract class Result
{
    /// <summary>
    /// One shared instance serves every valueless success, since it holds no state.
    /// </summary>
    private static readonly Result SuccessResult = new Succeeded();

    private Result()
    {
    }

    public sealed class Succeeded : Result;

    public sealed class Failed(ResultFailure failure) : Result
    {
        public ResultFailure Failure { get; } = failure;
    }

    public static Result Success() => SuccessResult;

    public static Result<T> Success<T>(T value) => new Result<T>.Succeeded(value);

    /// <summary>
    /// A null detail falls back to the default not-found text; the valueless form carries no
    /// extensions.
    /// </summary>
    public static Result NotFound(string? detail = null) =>
        new Failed(new ResultFailure.NotFoundFailure(detail ?? ResultFailure.NotFoundFailure.DefaultDetail, null));

    public static Result<T> NotFound<T>(
        string? detail = null,
        IReadOnlyDictionary<string, object?>? extensions = null) =>
        new Result<T>.Failed(new ResultFailure.NotFoundFailure(detail ?? ResultFailure.NotFoundFailure.DefaultDetail, extensions));

    /// <summary>
    /// The valueless form has no per-field errors; the generic form may carry them.
    /// </summary>
    public static Result ValidationFailed(string detail) =>
        new Failed(new ResultFailure.ValidationFailure(detail, null));

    public static Result<T> ValidationFailed<T>(
        string detail,
        IReadOnlyDictionary<string, string[]>? errors = null) =>
        new Result<T>.Failed(new ResultFailure.ValidationFailure(detail, errors));

    public static Result Conflict(string detail, IReadOnlyDictionary<string, object?>? extensions = null) =>
        new Failed(new ResultFailure.ConflictFailure(detail, extensions));

    public static Result<T> Conflict<T>(string detail, IReadOnlyDictionary<string, object?>? extensions = null) =>
        new Result<T>.Failed(new ResultFailure.ConflictFailure(detail, extensions));

    public static Result Forbidden(string detail) =>
        new Failed(new ResultFailure.ForbiddenFailure(detail));

    public static Result<T> Forbidden<T>(string detail) =>
        new Result<T>.Failed(new ResultFailure.ForbiddenFailure(detail));

    public static Result Unauthorized(string detail) =>
        new Failed(new ResultFailure.UnauthorizedFailure(detail, null));

    public static Result<T> Unauthorized<T>(string detail, IReadOnlyDictionary<string, object?>? extensions = null) =>
        new Result<T>.Failed(new ResultFailure.UnauthorizedFailure(detail, extensions));

    public static Result<T> ServiceUnavailable<T>(string detail) =>
        new Result<T>.Failed(new ResultFailure.ServiceUnavailableFailure(detail));

    public static Result<T> ClientCanceled<T>(string detail, IReadOnlyDictionary<string, object?>? extensions = null) =>
        new Result<T>.Failed(new ResultFailure.ClientCanceledFailure(detail, extensions));
}

/// <summary>
/// The outcome of an operation that returns a <typeparamref name="T"/>: a success with its value, or a failure.
/// </summary>
public abstract class Result<T>
{
    private Result()
    {
    }

    /// <summary>The value of a success; a failure has none.</summary>
    public abstract T Value { get; }

    public sealed class Succeeded(T value) : Result<T>
    {
        public override T Value { get; } = value;
    }

    public sealed class Failed(ResultFailure failure) : Result<T>
    {
        public ResultFailure Failure { get; } = failure;

        /// <summary>
        /// Reading the value of a failure throws an InvalidOperationException whose message ends
        /// with the failure's detail, so Value is read only after ruling out Failed.
        /// </summary>
        public override T Value =>
            throw new InvalidOperationException($"A failed result has no value: {Failure.Detail}");
    }
}
