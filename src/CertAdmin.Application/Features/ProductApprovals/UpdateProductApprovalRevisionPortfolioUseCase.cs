/*
 * Applies one revision-portfolio field edit to a batch of approvals. ExecuteAsync first validates
 * the ids and the field, and parses the value for that field, before it touches any data. It then
 * resolves the caller's portfolio scope, loads facts about the approvals and any named employee,
 * and checks that every id exists and that the caller may edit every approval. If any check fails,
 * no approval is changed. Only after all checks pass does it load the approvals for change, set
 * the field on each, save once, enqueue one indexing work item per approval and return the
 * reloaded list rows.
 */
using System.Globalization;
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ProductApprovals.Indexing;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

/// <summary>
/// A batch edit of the revision portfolio: one field, set to one value on the chosen approvals. Dates are
/// ISO dates, employees their ids, the renewal intent its name; an empty value clears the field.
/// </summary>
public sealed class ProductApprovalRevisionPortfolioUpdateDto
{
    public List<int> ApprovalIds { get; set; } = [];

    public ProductApprovalRevisionPortfolioField Field { get; set; }

    /// <summary>
    /// ParseValue reads this text according to Field. Null, empty or whitespace text becomes null,
    /// which clears the field.
    /// </summary>
    public string? Value { get; set; }
}

/// <summary>
/// Sets one revision-portfolio field on a batch of approvals in the caller's portfolio.
/// </summary>
public sealed class UpdateProductApprovalRevisionPortfolioUseCase(
    IUpdateProductApprovalRevisionPortfolioRepository repository,
    ICurrentEmployeeResolver currentEmployeeResolver,
    IProductApprovalIndexingQueue indexingQueue)
{
    /// <summary>
    /// Returns ValidationFailed for no usable ids, an undefined field, a bad value or an unknown
    /// employee. Returns Unauthorized when the user is not an employee, NotFound when any approval
    /// is missing, and Forbidden when the caller cannot edit even one of the approvals.
    /// </summary>
    public async Task<Result<List<ProductApprovalRevisionPortfolioListDto>>> ExecuteAsync(
        ProductApprovalRevisionPortfolioUpdateDto request,
        CancellationToken cancellationToken)
    {
        // Ids of zero or below and duplicates are dropped, so [5, 5, 0, 7] becomes [5, 7]. An
        // all-invalid list fails the check below.
        var approvalIds = request.ApprovalIds.Where(id => id > 0).Distinct().ToList();
        // Enum.IsDefined rejects integers cast to the enum that name no member.
        if (approvalIds.Count == 0 || !Enum.IsDefined(request.Field))
        {
            return Result.ValidationFailed<List<ProductApprovalRevisionPortfolioListDto>>("Velg godkjenninger og et felt å endre.");
        }

        // The value is parsed before the user is resolved, so bad input fails without any lookup.
        var value = ParseValue(request.Field, request.Value);
        if (value is Result<object?>.Failed invalidValue)
        {
            return new Result<List<ProductApprovalRevisionPortfolioListDto>>.Failed(invalidValue.Failure);
        }

        var resolution = await RevisionPortfolioScopeFactory.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (resolution is Result<RevisionPortfolioScopeResolution>.Failed failed)
        {
            return new Result<List<ProductApprovalRevisionPortfolioListDto>>.Failed(failed.Failure);
        }

        // A successful resolution with no scope means the signed-in user resolved to no employee.
        if (resolution.Value.Scope is not { } scope)
        {
            return Result.Unauthorized<List<ProductApprovalRevisionPortfolioListDto>>("Innlogget bruker finnes ikke som aktiv ansatt.");
        }

        // Only the employee-id fields parse to a boxed int. A boxed RenewalIntent does not match
        // int, so dates, intent, comment or a cleared value leave this array empty.
        int[] requestedEmployeeIds = value.Value is int employeeId ? [employeeId] : [];
        var facts = await repository.LoadFactsAsync(approvalIds, requestedEmployeeIds, scope.Access, cancellationToken);
        // An employee counts as found when its id is a key of ProjectLeaderHeadOfResearchIds.
        // FirstOrDefault gives 0 when all are found, and 0 can mark "none missing" because
        // ParseValue only yields ids above zero.
        var missingEmployee = requestedEmployeeIds.FirstOrDefault(id => !facts.ProjectLeaderHeadOfResearchIds.ContainsKey(id));
        if (missingEmployee != 0)
        {
            return Result.ValidationFailed<List<ProductApprovalRevisionPortfolioListDto>>($"Fant ikke ansatt med ID {missingEmployee}.");
        }

        // All missing ids are reported together. For example, asking for [5, 7, 9] when only 5 is
        // loaded reports "7, 9".
        var missing = approvalIds.Where(id => !facts.ApprovalsById.ContainsKey(id)).ToList();
        if (missing.Count > 0)
        {
            return Result.NotFound<List<ProductApprovalRevisionPortfolioListDto>>($"Fant ikke godkjenning med ID: {string.Join(", ", missing)}.");
        }

        // The whole batch is refused if CanEdit fails for any one approval.
        if (approvalIds.Any(id => !CanEdit(scope.Access, facts.ApprovalsById[id], facts.ManagedControlProjectIds)))
        {
            return Result.Forbidden<List<ProductApprovalRevisionPortfolioListDto>>("Du har ikke tilgang til alle valgte godkjenninger.");
        }

        // The approvals are loaded again for the write only once every check has passed. The facts
        // above serve only the checks.
        var approvals = await repository.LoadTrackedApprovalsAsync(approvalIds, cancellationToken);
        foreach (var approval in approvals.Values)
        {
            Apply(approval, request.Field, value.Value);
        }

        // One save covers every approval. Indexing is queued only after it, one item per approval
        // id.
        await repository.SaveChangesAsync(cancellationToken);
        foreach (var approvalId in approvalIds)
        {
            await indexingQueue.EnqueueAsync(
                new ProductApprovalIndexingWorkItem(approvalId, ProductApprovalIndexingSources.RevisionPortfolioBatch),
                cancellationToken);
        }

        // The rows are reloaded after the save, so the caller sees the new value.
        return Result.Success(await repository.LoadUpdatedRowsAsync(approvalIds, cancellationToken));

        // Yields the value already typed for Apply: the date part as DateTime, a RenewalIntent,
        // the trimmed comment, or a positive int; it yields null to clear.
        Result<object?> ParseValue(ProductApprovalRevisionPortfolioField field, string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return Result.Success<object?>(null);
            }

            text = text.Trim();
            switch (field)
            {
                case ProductApprovalRevisionPortfolioField.RenewalSentDate or ProductApprovalRevisionPortfolioField.RenewalRecvDate:
                    // Dates are parsed with the invariant culture and cut to their date part. A
                    // date that repository.CanStoreDate refuses is reported as invalid, the same
                    // as unparsable text.
                    return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) && repository.CanStoreDate(date)
                        ? Result.Success<object?>(date.Date)
                        : Result.ValidationFailed<object?>($"Ugyldig dato: {text}.");
                case ProductApprovalRevisionPortfolioField.RenewalIntent:
                    // Enum.TryParse also accepts numeric text, such as "99". Enum.IsDefined then
                    // rejects any number that names no member.
                    return Enum.TryParse<RenewalIntent>(text, ignoreCase: true, out var intent) && Enum.IsDefined(intent)
                        ? Result.Success<object?>(intent)
                        : Result.ValidationFailed<object?>($"Ugyldig fornyelsesstatus: {text}.");
                case ProductApprovalRevisionPortfolioField.RevisionPortfolioComment:
                    return Result.Success<object?>(text);
                // This branch serves the employee-id fields. "12" yields 12, while "0", "-3" and
                // "abc" fail.
                default:
                    return int.TryParse(text, out var id) && id > 0
                        ? Result.Success<object?>(id)
                        : Result.ValidationFailed<object?>($"Ugyldig ansatt-ID: {text}.");
            }
        }
    }

    /// <summary>
    /// Full access passes every approval. Otherwise the caller must be the approval's head of
    /// research, revision officer or quality assurer, or manage its control project. A null
    /// ControlProjectId never matches.
    /// </summary>
    private static bool CanEdit(RevisionPortfolioAccess access, ProductApprovalRevisionPortfolioApprovalFact approval, IReadOnlySet<int> managedControlProjectIds) =>
        access.HasFullAccess
        || approval.HeadOfResearchId == access.EmployeeId
        || approval.RevisionOfficerId == access.EmployeeId
        || approval.QualityAssurerId == access.EmployeeId
        || approval.ControlProjectId is int controlProjectId && managedControlProjectIds.Contains(controlProjectId);

    /// <summary>
    /// The casts match the types that ParseValue produces for each field, so a null value clears
    /// the field. A field with no case leaves the approval unchanged.
    /// </summary>
    private static void Apply(ProductApproval approval, ProductApprovalRevisionPortfolioField field, object? value)
    {
        switch (field)
        {
            case ProductApprovalRevisionPortfolioField.RenewalSentDate:
                approval.RenewalSentDate = (DateTime?)value;
                break;
            case ProductApprovalRevisionPortfolioField.RenewalRecvDate:
                approval.RenewalRecvDate = (DateTime?)value;
                break;
            case ProductApprovalRevisionPortfolioField.RenewalIntent:
                approval.RenewalIntent = (RenewalIntent?)value;
                break;
            case ProductApprovalRevisionPortfolioField.RevisionPortfolioComment:
                approval.RevisionPortfolioComment = (string?)value;
                break;
            case ProductApprovalRevisionPortfolioField.RevisionOfficerId:
                approval.RevisionOfficerId = (int?)value;
                break;
            case ProductApprovalRevisionPortfolioField.HeadOfResearchId:
                approval.HeadOfResearchId = (int?)value;
                break;
            case ProductApprovalRevisionPortfolioField.QualityAssurerId:
                approval.QualityAssurerId = (int?)value;
                break;
        }
    }
}
