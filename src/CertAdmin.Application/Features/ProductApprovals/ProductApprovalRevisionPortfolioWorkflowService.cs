/*
 * Serves the revision portfolio list, single portfolio rows and message threads for product
 * approvals, and creates new messages. Every method first resolves the current employee's scope
 * through RevisionPortfolioScopeFactory. A failed resolution is passed through, while a null scope
 * yields an empty list or not found. The single-approval methods then check access to the approval
 * against scope.Access before reading or writing. They report denied access, non-positive ids and
 * missing data alike as not found.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public sealed class ProductApprovalRevisionPortfolioWorkflowService
{
    private readonly IProductApprovalRevisionPortfolioQuery _portfolioQuery;
    private readonly IProductApprovalRevisionPortfolioMessageQuery _messageQuery;
    private readonly IProductApprovalRevisionPortfolioMessageRepository _messageRepository;
    private readonly ICurrentEmployeeResolver _currentEmployeeResolver;

    public ProductApprovalRevisionPortfolioWorkflowService(
        IProductApprovalRevisionPortfolioQuery portfolioQuery,
        IProductApprovalRevisionPortfolioMessageQuery messageQuery,
        IProductApprovalRevisionPortfolioMessageRepository messageRepository,
        ICurrentEmployeeResolver currentEmployeeResolver)
    {
        _portfolioQuery = portfolioQuery;
        _messageQuery = messageQuery;
        _messageRepository = messageRepository;
        _currentEmployeeResolver = currentEmployeeResolver;
    }

    /// <summary>
    /// Drops the Result wrapper: any outcome other than Succeeded, including a failed scope
    /// resolution, becomes an empty list, so callers cannot tell a failure from an empty portfolio.
    /// </summary>
    public async Task<List<ProductApprovalRevisionPortfolioListDto>> GetRevisionPortfolioAsync(
        ProductApprovalRevisionPortfolioParams parameters,
        CancellationToken cancellationToken = default)
    {
        var result = await GetRevisionPortfolioResultAsync(
            parameters,
            cancellationToken);

        return result is Result<List<ProductApprovalRevisionPortfolioListDto>>.Succeeded success
            ? success.Value
            : [];
    }

    public async Task<Result<List<ProductApprovalRevisionPortfolioListDto>>>
        GetRevisionPortfolioResultAsync(
            ProductApprovalRevisionPortfolioParams parameters,
            CancellationToken cancellationToken = default)
    {
        var resolutionResult = await RevisionPortfolioScopeFactory.ResolveAsync(
            _currentEmployeeResolver,
            cancellationToken);

        // A failed resolution is rewrapped as a failure of this method's result type, passing the
        // same Failure object through.
        if (resolutionResult is Result<RevisionPortfolioScopeResolution>.Failed failed)
        {
            return new Result<List<ProductApprovalRevisionPortfolioListDto>>.Failed(
                failed.Failure);
        }

        var scopeResolution = resolutionResult.Value;

        var scope = scopeResolution.Scope;
        // A null scope is not an error here: the query is skipped and a successful empty list is
        // returned, whereas the single-approval methods return not found in that case.
        List<ProductApprovalRevisionPortfolioListDto> value = scope == null
            ? []
            : await _portfolioQuery.GetProductApprovalRevisionPortfolioAsync(
                parameters,
                scope,
                cancellationToken);

        return Result.Success(value);
    }

    public async Task<Result<ProductApprovalRevisionPortfolioListDto>>
        GetRevisionPortfolioRowAsync(
            int approvalId,
            CancellationToken cancellationToken = default)
    {
        // Non-positive ids are rejected before any employee lookup; for example 0 or -3 return not
        // found without calling the resolver or either query.
        if (approvalId <= 0)
        {
            return Result.NotFound<ProductApprovalRevisionPortfolioListDto>();
        }

        var resolutionResult = await RevisionPortfolioScopeFactory.ResolveAsync(
            _currentEmployeeResolver,
            cancellationToken);

        if (resolutionResult is Result<RevisionPortfolioScopeResolution>.Failed failed)
        {
            return new Result<ProductApprovalRevisionPortfolioListDto>.Failed(
                failed.Failure);
        }

        var scopeResolution = resolutionResult.Value;

        var scope = scopeResolution.Scope;

        if (scope == null)
        {
            return Result.NotFound<ProductApprovalRevisionPortfolioListDto>();
        }

        // The row query below receives only the id and no scope, so this access check is the only
        // scope restriction this method applies.
        var accessResult = await _portfolioQuery.GetRevisionPortfolioApprovalAccessAsync(
            approvalId,
            scope.Access,
            cancellationToken);

        // Any status other than Accessible yields not found, so to the caller a denied approval
        // looks the same as a missing one.
        if (accessResult.Status != RevisionPortfolioApprovalAccessStatus.Accessible)
        {
            return Result.NotFound<ProductApprovalRevisionPortfolioListDto>();
        }

        var row = await _portfolioQuery.GetProductApprovalRevisionPortfolioRowAsync(
            approvalId,
            cancellationToken);

        // A null row after a passed access check is also reported as not found.
        return row == null
            ? Result.NotFound<ProductApprovalRevisionPortfolioListDto>()
            : Result.Success(row);
    }

    public async Task<Result<List<ProductApprovalRevisionPortfolioMessageDto>>>
        GetRevisionPortfolioMessagesAsync(
            int approvalId,
            CancellationToken cancellationToken = default)
    {
        if (approvalId <= 0)
        {
            return Result.NotFound<List<ProductApprovalRevisionPortfolioMessageDto>>();
        }

        var resolutionResult = await RevisionPortfolioScopeFactory.ResolveAsync(
            _currentEmployeeResolver,
            cancellationToken);

        if (resolutionResult is Result<RevisionPortfolioScopeResolution>.Failed failed)
        {
            return new Result<List<ProductApprovalRevisionPortfolioMessageDto>>.Failed(
                failed.Failure);
        }

        var scopeResolution = resolutionResult.Value;

        var scope = scopeResolution.Scope;

        if (scope == null)
        {
            return Result.NotFound<List<ProductApprovalRevisionPortfolioMessageDto>>();
        }

        var accessResult = await _portfolioQuery.GetRevisionPortfolioApprovalAccessAsync(
            approvalId,
            scope.Access,
            cancellationToken);

        if (accessResult.Status != RevisionPortfolioApprovalAccessStatus.Accessible)
        {
            return Result.NotFound<List<ProductApprovalRevisionPortfolioMessageDto>>();
        }

        // Messages are loaded by id only, after the access gate. A null result maps to not found,
        // while an empty list is still a successful result.
        var messages = await _messageQuery.GetProductApprovalRevisionPortfolioMessagesAsync(
            approvalId,
            cancellationToken);

        return messages == null
            ? Result.NotFound<List<ProductApprovalRevisionPortfolioMessageDto>>()
            : Result.Success(messages);
    }

    public async Task<Result<ProductApprovalRevisionPortfolioMessageDto>>
        CreateRevisionPortfolioMessageAsync(
            int approvalId,
            string? text,
            CancellationToken cancellationToken = default)
    {
        if (approvalId <= 0)
        {
            return Result.NotFound<ProductApprovalRevisionPortfolioMessageDto>();
        }

        // Input is validated before scope resolution, so malformed requests fail without resolving
        // the current employee. A null text and a whitespace-only text get different validation
        // messages.
        if (text == null)
        {
            return Result.ValidationFailed<ProductApprovalRevisionPortfolioMessageDto>(
                "Mangler request-data");
        }

        if (string.IsNullOrWhiteSpace(text))
        {
            return Result.ValidationFailed<ProductApprovalRevisionPortfolioMessageDto>(
                "Notat må inneholde tekst.");
        }

        // Trimming happens after the whitespace check, so the text passed on is never empty; for
        // example "  Ready for QA \n" becomes "Ready for QA".
        var normalizedText = text.Trim();

        var resolutionResult = await RevisionPortfolioScopeFactory.ResolveAsync(
            _currentEmployeeResolver,
            cancellationToken);

        if (resolutionResult is Result<RevisionPortfolioScopeResolution>.Failed failed)
        {
            return new Result<ProductApprovalRevisionPortfolioMessageDto>.Failed(
                failed.Failure);
        }

        var scopeResolution = resolutionResult.Value;

        var scope = scopeResolution.Scope;

        if (scope == null)
        {
            return Result.NotFound<ProductApprovalRevisionPortfolioMessageDto>();
        }

        var accessResult = await _portfolioQuery.GetRevisionPortfolioApprovalAccessAsync(
            approvalId,
            scope.Access,
            cancellationToken);

        if (accessResult.Status != RevisionPortfolioApprovalAccessStatus.Accessible)
        {
            return Result.NotFound<ProductApprovalRevisionPortfolioMessageDto>();
        }

        // Unlike the read methods, this call hands the repository the whole scope rather than only
        // scope.Access. A null return is mapped to not found.
        var message = await _messageRepository.CreateProductApprovalRevisionPortfolioMessageAsync(
            approvalId,
            normalizedText,
            scope,
            cancellationToken);

        return message == null
            ? Result.NotFound<ProductApprovalRevisionPortfolioMessageDto>()
            : Result.Success(message);
    }
}
