/*
 * Every public method validates its input into one error dictionary, so all problems come back in
 * a single validation failure, and only then resolves the reader's access scope and hands the call
 * to the query. A failed scope resolution is passed through with its failure unchanged. GetAsync
 * resolves the employee itself, because ReadDetailAsync needs that employee both to build the
 * scope and to work out the capabilities. ReadDetailAsync adds to the query's detail source the
 * payload support from PersonApplicationRules.ClassifyPayload and the capabilities from
 * PersonApplicationRules.Capabilities.
 */
using System.Text.Json;
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

/// <summary>
/// Reads person applications within the reader's scope: the queue, one application with its payload support
/// and capabilities, its history, and a search for certified people.
/// </summary>
public sealed class PersonApplicationReadService(
    IPersonApplicationQuery query,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<Result<PersonApplicationQueuePageDto>> ListAsync(
        PersonApplicationQueueFilter filter,
        CancellationToken cancellationToken = default)
    {
        // The paging errors start the dictionary, and the checks below add their own keys to it
        // rather than stopping at the first error.
        var errors = PersonApplicationPaging.Validate(filter.Skip, filter.Take);
        // A null search passes because the null-conditional length is null and the comparison is
        // false; 200 characters pass and 201 fail.
        if (filter.Search?.Length > PersonApplicationQueueFilter.MaxSearchLength)
        {
            errors[nameof(filter.Search)] = [$"Search must not exceed {PersonApplicationQueueFilter.MaxSearchLength} characters."];
        }

        // Enum.IsDefined rejects values cast from integers that are not enum members, such as
        // stage 99; a null Stage skips this check.
        if (filter.Stage is { } stage && !Enum.IsDefined(stage))
        {
            errors[nameof(filter.Stage)] = ["Stage is invalid."];
        }

        if (!Enum.IsDefined(filter.SortField))
        {
            errors[nameof(filter.SortField)] = ["SortField is invalid."];
        }

        // Validation runs before scope resolution, so an invalid query fails without resolving the
        // current employee.
        if (errors.Count > 0)
        {
            return Result.ValidationFailed<PersonApplicationQueuePageDto>("Invalid person application queue query.", errors);
        }

        var scope = await ApplicationReaderScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        // A failed scope is rewrapped as a failure of this method's result type with the same
        // failure; otherwise its value goes to the query.
        return scope is Result<ApplicationReadAccessScope>.Failed failed
            ? new Result<PersonApplicationQueuePageDto>.Failed(failed.Failure)
            : Result.Success(await query.ListAsync(filter, scope.Value, cancellationToken));
    }

    public async Task<Result<PersonApplicationDetailDto>> GetAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The employee context is resolved here instead of through ApplicationReaderScope because
        // the capability rules need the employee itself.
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<PersonApplicationDetailDto>.Failed(failed.Failure);
        }

        var detail = await ReadDetailAsync(query, id, resolution.Value.Employee, cancellationToken);
        // A null detail covers both an application that does not exist and one outside the
        // reader's scope, and both give the same not-found result.
        return detail is null
            ? Result.NotFound<PersonApplicationDetailDto>("The requested resource was not found.")
            : Result.Success(detail);
    }

    public async Task<Result<PersonApplicationHistoryPageDto>> GetHistoryAsync(
        Guid id,
        int skip,
        int take,
        CancellationToken cancellationToken = default)
    {
        var errors = PersonApplicationPaging.Validate(skip, take);
        if (errors.Count > 0)
        {
            return Result.ValidationFailed<PersonApplicationHistoryPageDto>("Invalid person application history query.", errors);
        }

        var scope = await ApplicationReaderScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (scope is Result<ApplicationReadAccessScope>.Failed failed)
        {
            return new Result<PersonApplicationHistoryPageDto>.Failed(failed.Failure);
        }

        // As with the detail, a null history becomes not-found.
        var history = await query.GetHistoryAsync(id, scope.Value, skip, take, cancellationToken);
        return history is null
            ? Result.NotFound<PersonApplicationHistoryPageDto>("The requested resource was not found.")
            : Result.Success(history);
    }

    /// <summary>Certified people whose data matches every word of <paramref name="search"/>.</summary>
    public async Task<Result<IReadOnlyList<PersonApplicationCertifiedPersonDto>>> SearchCertifiedPeopleAsync(
        string search,
        int take,
        CancellationToken cancellationToken = default)
    {
        // A null search counts as empty, and terms are split on the space character only; "  Ola
        // Nordmann " gives two terms, while a search of only spaces gives none and fails as
        // required.
        var terms = (search ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // Skip is fixed at 0, so only take is checked here, against the range 1 to MaxTake.
        var errors = PersonApplicationPaging.Validate(0, take);
        if (terms.Length == 0)
        {
            errors[nameof(search)] = ["Search is required."];
        }

        if (errors.Count > 0)
        {
            return Result.ValidationFailed<IReadOnlyList<PersonApplicationCertifiedPersonDto>>("Invalid certified person search.", errors);
        }

        var scope = await ApplicationReaderScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        return scope is Result<ApplicationReadAccessScope>.Failed failed
            ? new Result<IReadOnlyList<PersonApplicationCertifiedPersonDto>>.Failed(failed.Failure)
            : Result.Success(await query.SearchCertifiedPeopleAsync(terms, take, cancellationToken));
    }

    /// <summary>The application as <paramref name="employee"/> sees it, or null when their scope can't see it.</summary>
    internal static async Task<PersonApplicationDetailDto?> ReadDetailAsync(
        IPersonApplicationQuery query, Guid id, CurrentEmployeeContext? employee, CancellationToken cancellationToken)
    {
        // The scope is built from the employee, which may be null, and a null source means the
        // application is hidden from this reader.
        var source = await query.GetDetailSourceAsync(id, ApplicationReadAccessScope.For(employee), cancellationToken);
        return source is null
            ? null
            : new PersonApplicationDetailDto(
                source, PersonApplicationRules.ClassifyPayload(source), PersonApplicationRules.Capabilities(source, employee));
    }
}

/// <summary>What may be done with a person application, and whether its payload can be read.</summary>
public static class PersonApplicationRules
{
    /// <summary>The payload schema version this application layer reads.</summary>
    public const int SupportedPayloadSchemaVersion = 1;

    /// <summary>Person-certification staff and administrators decide person applications.</summary>
    public static bool Decides(CurrentEmployeeContext? employee) =>
        employee is not null && employee.Roles.Any(role =>
            string.Equals(role, "Personsertifisering", StringComparison.OrdinalIgnoreCase)
            || string.Equals(role, "Administrator", StringComparison.OrdinalIgnoreCase));

    /// <summary>Malformed unless the payload is a JSON object; otherwise unsupported unless its schema version is read here.</summary>
    public static PersonApplicationPayloadSupport ClassifyPayload(PersonApplicationDetailSource source)
    {
        // The parsed document is disposed before the method returns. Valid JSON whose root is not
        // an object, such as "[]" or "42", is still classed as Malformed.
        try
        {
            using var payload = JsonDocument.Parse(source.PayloadJson);
            if (payload.RootElement.ValueKind != JsonValueKind.Object)
            {
                return PersonApplicationPayloadSupport.Malformed;
            }
        }
        catch (JsonException)
        {
            return PersonApplicationPayloadSupport.Malformed;
        }

        // The schema version is checked only after the shape check passes, so a well-formed object
        // with schema version 2 comes back as UnsupportedSchema.
        return source.PayloadSchemaVersion == SupportedPayloadSchemaVersion
            ? PersonApplicationPayloadSupport.Supported
            : PersonApplicationPayloadSupport.UnsupportedSchema;
    }

    /// <summary>
    /// The decisions open to <paramref name="employee"/>: none on an archived application or for anyone but
    /// the deciders; only resolving the migration while it waits for migration review; otherwise those of its
    /// stage: approve, reject or correct the type of a received application; billing, invoicing checks and
    /// publication of an approved one; confirming the publication of one sent to publication.
    /// </summary>
    public static IReadOnlyList<PersonApplicationCapability> Capabilities(
        PersonApplicationDetailSource source, CurrentEmployeeContext? employee)
    {
        // This check comes first, so a non-decider or an archived application gets no capability
        // at all, not even ResolveMigration.
        if (!Decides(employee) || source.ArchivedAt is not null)
        {
            return [];
        }

        // Migration review takes precedence over the stage: a Received application awaiting
        // migration review offers only ResolveMigration, not Approve or Reject.
        if (source.Workflow.RequiresMigrationReview)
        {
            return [PersonApplicationCapability.ResolveMigration];
        }

        return source.Workflow.Stage switch
        {
            PersonApplicationStage.Received =>
            [
                PersonApplicationCapability.Approve,
                PersonApplicationCapability.Reject,
                PersonApplicationCapability.CorrectApplicationType
            ],
            PersonApplicationStage.Approved =>
            [
                PersonApplicationCapability.UpdateBilling,
                PersonApplicationCapability.UpdateInvoicingChecks,
                PersonApplicationCapability.SendToPublication
            ],
            PersonApplicationStage.SentToPublication => [PersonApplicationCapability.MarkPublished],
            _ => []
        };
    }
}

/// <summary>
/// Shared paging validation that returns a new mutable dictionary, to which each caller adds its
/// own errors.
/// </summary>
internal static class PersonApplicationPaging
{
    internal static Dictionary<string, string[]> Validate(int skip, int take)
    {
        // The keys are compared ordinally, so "Skip" and "skip" would be separate entries.
        var errors = new Dictionary<string, string[]>(StringComparer.Ordinal);
        if (skip < 0)
        {
            errors["Skip"] = ["Skip must be greater than or equal to 0."];
        }

        // Take must lie from 1 to MaxTake inclusive: 200 passes and 0 or 201 fail. Skip -1 with
        // take 0 yields both keys together.
        if (take is < 1 or > PersonApplicationQueueFilter.MaxTake)
        {
            errors["Take"] = [$"Take must be between 1 and {PersonApplicationQueueFilter.MaxTake}."];
        }

        return errors;
    }
}
