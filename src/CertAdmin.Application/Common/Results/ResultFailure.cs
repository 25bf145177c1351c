/*
 * Describes why an operation failed as one of seven sealed kinds sharing a detail text and an
 * extensions map; the private constructor keeps the kinds nested here as the only subclasses.
 */
namespace CertAdmin.Application.Common.Results;

/// <summary>
/// Why an operation failed. Each kind is its own nested type, which the API layer maps to its status code.
/// </summary>
public abstract class ResultFailure
{
    private static readonly IReadOnlyDictionary<string, object?> NoExtensions = new Dictionary<string, object?>();

    private ResultFailure(string detail, IReadOnlyDictionary<string, object?>? extensions)
    {
        Detail = detail;
        // A missing map becomes one shared empty dictionary, so Extensions is never null and
        // readers need no null check.
        Extensions = extensions ?? NoExtensions;
    }

    public string Detail { get; }

    public IReadOnlyDictionary<string, object?> Extensions { get; }

    public sealed class NotFoundFailure(string detail, IReadOnlyDictionary<string, object?>? extensions)
        : ResultFailure(detail, extensions)
    {
        /// <summary>
        /// Result.NotFound uses this text when it is given no detail.
        /// </summary>
        internal const string DefaultDetail = "Fant ikke ressursen.";
    }

    public sealed class ValidationFailure(string detail, IReadOnlyDictionary<string, string[]>? errors)
        : ResultFailure(detail, null)
    {
        /// <summary>
        /// Field errors are kept here rather than in Extensions, which stays empty for this kind; a
        /// null map becomes a new empty one.
        /// </summary>
        public IReadOnlyDictionary<string, string[]> Errors { get; } = errors ?? new Dictionary<string, string[]>();
    }

    public sealed class ConflictFailure(string detail, IReadOnlyDictionary<string, object?>? extensions)
        : ResultFailure(detail, extensions);

    public sealed class ForbiddenFailure(string detail) : ResultFailure(detail, null);

    public sealed class UnauthorizedFailure(string detail, IReadOnlyDictionary<string, object?>? extensions)
        : ResultFailure(detail, extensions);

    public sealed class ServiceUnavailableFailure(string detail) : ResultFailure(detail, null);

    public sealed class ClientCanceledFailure(string detail, IReadOnlyDictionary<string, object?>? extensions)
        : ResultFailure(detail, extensions);
}
