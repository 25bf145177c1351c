/*
 * Serves submission lists and details limited by what the current employee may see. Both methods
 * first resolve the current employee and return a failed resolution unchanged. On success they
 * derive an access scope from that employee and pass it to the query. Listing validates paging,
 * search length, date order and enum filters before resolving anyone, and details also have
 * workflow capabilities applied for the same scope.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications;

/// <summary>
/// Read-side service for <see cref="ApplicationSubmission"/>: list and detail.
/// Mutations live in <see cref="ApplicationSubmissionMutationService"/>.
/// </summary>
public sealed class ApplicationSubmissionReadService
{
    private readonly IApplicationSubmissionQuery _query;
    private readonly ICurrentEmployeeResolver _currentEmployeeResolver;

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public ApplicationSubmissionReadService(
        IApplicationSubmissionQuery query,
        ICurrentEmployeeResolver currentEmployeeResolver)
    {
        _query = query;
        _currentEmployeeResolver = currentEmployeeResolver;
    }

    /// <summary>
    /// Executes a paged, filtered submission list for the current internal user.
    /// </summary>
    public async Task<Result<ApplicationSubmissionListResultDto>> ListAsync(
        ApplicationSubmissionListParams request,
        CancellationToken cancellationToken = default)
    {
        // A null request throws, unlike invalid field values, which come back as a validation
        // result.
        ArgumentNullException.ThrowIfNull(request);

        // Problems are collected per field, so one response lists every invalid parameter.
        // Validation runs before the employee is resolved.
        var errors = ValidateListQuery(request);
        if (errors.Count > 0)
        {
            return Result.ValidationFailed<ApplicationSubmissionListResultDto>(
                "Invalid application list query.",
                errors);
        }

        var resolution = await _currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<ApplicationSubmissionListResultDto>.Failed(failed.Failure);
        }

        // The scope is computed for each call from the resolved employee and handed to the query
        // together with the filters.
        var accessScope = ApplicationReadAccessScope.For(resolution.Value!.Employee);
        return Result.Success(await _query.ListAsync(request, accessScope, cancellationToken));
    }

    /// <summary>
    /// Retrieves submission detail by primary key, or a typed failure when
    /// unavailable or not found.
    /// </summary>
    public async Task<Result<ApplicationSubmissionDetailDto>> GetAsync(Guid id, CancellationToken cancellationToken = default)
    {
        var resolution = await _currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<ApplicationSubmissionDetailDto>.Failed(failed.Failure);
        }

        var accessScope = ApplicationReadAccessScope.For(resolution.Value!.Employee);
        var detail = await _query.GetAsync(id, accessScope, cancellationToken);
        // A null detail becomes NotFound with a generic message that does not echo the id. Found
        // details get capabilities applied for the same scope that was used to read them.
        return detail is null
            ? Result.NotFound<ApplicationSubmissionDetailDto>("The requested resource was not found.")
            : Result.Success(ApplicationWorkflowProjection.ApplyCapabilities(detail, accessScope));
    }

    private static Dictionary<string, string[]> ValidateListQuery(ApplicationSubmissionListParams request)
    {
        // Keys are the parameter names, compared ordinally; each field gets at most one message.
        var errors = new Dictionary<string, string[]>(StringComparer.Ordinal);

        if (request.Skip < ApplicationSubmissionListParams.MinSkip)
        {
            errors[nameof(ApplicationSubmissionListParams.Skip)] =
                [$"{nameof(ApplicationSubmissionListParams.Skip)} must be greater than or equal to {ApplicationSubmissionListParams.MinSkip}."];
        }

        // Take must lie within MinTake and MaxTake, both inclusive.
        if (request.Take is < ApplicationSubmissionListParams.MinTake or > ApplicationSubmissionListParams.MaxTake)
        {
            errors[nameof(ApplicationSubmissionListParams.Take)] =
                [$"{nameof(ApplicationSubmissionListParams.Take)} must be between {ApplicationSubmissionListParams.MinTake} and {ApplicationSubmissionListParams.MaxTake}."];
        }

        // A null search is skipped, because comparing a null length with greater-than yields
        // false.
        if (request.Search?.Length > ApplicationSubmissionListParams.MaxSearchLength)
        {
            errors[nameof(ApplicationSubmissionListParams.Search)] =
                [$"Search must not exceed {ApplicationSubmissionListParams.MaxSearchLength} characters."];
        }

        // Checked only when both dates are given; equal dates pass.
        if (request.FromDate is { } fromDate && request.ToDate is { } toDate && fromDate > toDate)
        {
            errors[nameof(ApplicationSubmissionListParams.FromDate)] =
                [$"{nameof(ApplicationSubmissionListParams.FromDate)} must be earlier than or equal to {nameof(ApplicationSubmissionListParams.ToDate)}."];
        }

        // Enum.IsDefined rejects values cast from integers that match no declared member of the
        // enum.
        if (request.Status is { } status && !Enum.IsDefined(status))
        {
            errors[nameof(ApplicationSubmissionListParams.Status)] = ["Status is invalid."];
        }

        if (request.Kind is { } kind && !Enum.IsDefined(kind))
        {
            errors[nameof(ApplicationSubmissionListParams.Kind)] = ["Kind is invalid."];
        }

        if (request.Stage is { } stage && !Enum.IsDefined(stage))
        {
            errors[nameof(ApplicationSubmissionListParams.Stage)] = ["Stage is invalid."];
        }

        if (request.ApprovalTypeId is { } approvalTypeId && !Enum.IsDefined(approvalTypeId))
        {
            errors[nameof(ApplicationSubmissionListParams.ApprovalTypeId)] = ["ApprovalTypeId is invalid."];
        }

        return errors;
    }
}
