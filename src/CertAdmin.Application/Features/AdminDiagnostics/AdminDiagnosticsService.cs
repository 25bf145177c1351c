/*
 * Checks the administrator's lookup input and turns it into the arguments of five diagnostics
 * queries. A lookup by approval, company or person first passes CheckLookupValue. A bad value
 * becomes a validation failure without any query; a good one becomes a success wrapping the
 * query's answer. Each mode fills just one argument: the parsed id for an id lookup, or the raw
 * value in the slot of the chosen field, with nulls elsewhere. The paged and summary methods pass
 * their arguments straight through, turning enums into their names.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Admin;

namespace CertAdmin.Application.Features.AdminDiagnostics;

/// <summary>
/// The administrator's data diagnostics: it turns a lookup mode and value, an identifier type or an
/// integrity issue type into the arguments of the diagnostics queries.
/// </summary>
public sealed class AdminDiagnosticsService(
    IApprovalDiagnosticsQuery approvalQuery,
    ICompanyDiagnosticsQuery companyQuery,
    IPersonDiagnosticsQuery personQuery,
    IIdentifierDiagnosticsQuery identifierQuery,
    IIntegrityDiagnosticsQuery integrityQuery)
{
    private const string ValueRequired = "Oppgi en verdi å søke etter.";
    private const string IdMustBeNumeric = "ID må være et heltall.";

    public async Task<Result<ApprovalDiagnosticsResultDto>> GetApprovalDiagnosticsAsync(
        DiagnosticsApprovalLookupMode mode,
        string value,
        string? approvalTypeCode,
        CancellationToken cancellationToken)
    {
        // Only the Id mode parses the value. For example, mode Number with "A-12" leaves
        // approvalId null and passes "A-12" as the number, while mode Id with "42" passes 42 and
        // two nulls.
        var error = CheckLookupValue(value, mode == DiagnosticsApprovalLookupMode.Id, out var approvalId);
        if (error is not null)
        {
            return Result.ValidationFailed<ApprovalDiagnosticsResultDto>(error);
        }

        // Query exceptions are not caught here; only the input check yields a failure.
        return Result.Success(await approvalQuery.GetApprovalDiagnosticsAsync(
            approvalId,
            mode == DiagnosticsApprovalLookupMode.Code ? value : null,
            mode == DiagnosticsApprovalLookupMode.Number ? value : null,
            approvalTypeCode,
            cancellationToken));
    }

    /// <summary>
    /// Page, page size and number go to the query unchecked; the type becomes its name, or null for
    /// All.
    /// </summary>
    public Task<ApprovalIdentifierPageDto> GetApprovalIdentifiersAsync(
        int approvalId,
        DiagnosticsIdentifierType type,
        int page,
        int pageSize,
        string? number,
        CancellationToken cancellationToken) =>
        approvalQuery.GetApprovalIdentifiersAsync(approvalId, ToTypeArgument(type), page, pageSize, number, cancellationToken);

    public async Task<Result<CompanyDiagnosticsResultDto>> GetCompanyDiagnosticsAsync(
        DiagnosticsCompanyLookupMode mode,
        string value,
        CancellationToken cancellationToken)
    {
        var error = CheckLookupValue(value, mode == DiagnosticsCompanyLookupMode.Id, out var companyId);
        if (error is not null)
        {
            return Result.ValidationFailed<CompanyDiagnosticsResultDto>(error);
        }

        // As with approvals, the mode picks which of id, organisation number and customer number
        // is sent; the other two are null.
        return Result.Success(await companyQuery.GetCompanyDiagnosticsAsync(
            companyId,
            mode == DiagnosticsCompanyLookupMode.OrgNumber ? value : null,
            mode == DiagnosticsCompanyLookupMode.CustomerNumber ? value : null,
            cancellationToken));
    }

    public Task<CompanyHeldApprovalsPageDto> GetCompanyHeldApprovalsAsync(
        int companyId, int page, int pageSize, CancellationToken cancellationToken) =>
        companyQuery.GetCompanyHeldApprovalsAsync(companyId, page, pageSize, cancellationToken);

    public Task<CompanyManufacturerUsagesPageDto> GetCompanyManufacturerUsagesAsync(
        int companyId, int page, int pageSize, CancellationToken cancellationToken) =>
        companyQuery.GetCompanyManufacturerUsagesAsync(companyId, page, pageSize, cancellationToken);

    public Task<CompanyContactsPageDto> GetCompanyContactsAsync(
        int companyId, int page, int pageSize, CancellationToken cancellationToken) =>
        companyQuery.GetCompanyContactsAsync(companyId, page, pageSize, cancellationToken);

    public async Task<Result<PersonDiagnosticsResultDto>> GetPersonDiagnosticsAsync(
        DiagnosticsPersonLookupMode mode,
        string value,
        CancellationToken cancellationToken)
    {
        var error = CheckLookupValue(value, mode == DiagnosticsPersonLookupMode.Id, out var personId);
        if (error is not null)
        {
            return Result.ValidationFailed<PersonDiagnosticsResultDto>(error);
        }

        // Id sends the parsed id and Email the raw value; in any other mode both arguments are
        // null.
        return Result.Success(await personQuery.GetPersonDiagnosticsAsync(
            personId,
            mode == DiagnosticsPersonLookupMode.Email ? value : null,
            cancellationToken));
    }

    public Task<PersonApprovalUsagesPageDto> GetPersonApprovalUsagesAsync(
        int personId, int page, int pageSize, CancellationToken cancellationToken) =>
        personQuery.GetPersonApprovalUsagesAsync(personId, page, pageSize, cancellationToken);

    public Task<PersonHolderContactUsagesPageDto> GetPersonHolderContactUsagesAsync(
        int personId, int page, int pageSize, CancellationToken cancellationToken) =>
        personQuery.GetPersonHolderContactUsagesAsync(personId, page, pageSize, cancellationToken);

    public Task<PersonCompanyLinksPageDto> GetPersonCompanyLinksAsync(
        int personId, int page, int pageSize, CancellationToken cancellationToken) =>
        personQuery.GetPersonCompanyLinksAsync(personId, page, pageSize, cancellationToken);

    public Task<IdentifierDiagnosticsResultDto> GetIdentifierDiagnosticsAsync(
        string number, DiagnosticsIdentifierType type, CancellationToken cancellationToken) =>
        identifierQuery.GetIdentifierDiagnosticsAsync(number, ToTypeArgument(type), cancellationToken);

    public Task<IntegrityDiagnosticsSummaryDto> GetIntegritySummaryAsync(CancellationToken cancellationToken) =>
        integrityQuery.GetIntegritySummaryAsync(cancellationToken);

    /// <summary>
    /// The issue type goes to the query as its enum name, with the optional number and ids passed
    /// through unchanged.
    /// </summary>
    public Task<IntegrityIssuePageDto> GetIntegrityIssuesAsync(
        IntegrityIssueType issueType,
        int page,
        int pageSize,
        string? number,
        int? approvalId,
        int? companyId,
        int? personId,
        CancellationToken cancellationToken) =>
        integrityQuery.GetIntegrityIssuesAsync(
            issueType.ToString(), page, pageSize, number, approvalId, companyId, personId, cancellationToken);

    /// <summary>
    /// A lookup needs a value, and an id lookup a whole number; gives the error, or null and the id.
    /// </summary>
    private static string? CheckLookupValue(string value, bool byId, out int? id)
    {
        // The id is cleared first, so every error path and every non-id lookup hands back null.
        id = null;
        // A blank or white-space value fails in every mode, before the mode is looked at.
        if (string.IsNullOrWhiteSpace(value))
        {
            return ValueRequired;
        }

        if (!byId)
        {
            return null;
        }

        // Parsing allows surrounding white space and a sign, so " 42 " gives 42 and "-5" gives -5.
        // "4.2", or a number beyond the int range, fails with IdMustBeNumeric.
        if (!int.TryParse(value, out var parsed))
        {
            return IdMustBeNumeric;
        }

        id = parsed;
        return null;
    }

    /// <summary>All identifier types is no type filter; the others go by name.</summary>
    private static string? ToTypeArgument(DiagnosticsIdentifierType type) =>
        type == DiagnosticsIdentifierType.All ? null : type.ToString();
}
