/*
 * Declares company diagnostics: one lookup by nullable id, org number or customer number, and
 * three paged listings keyed by a non-null company id, covering held approvals, manufacturer
 * usages and contacts.
 */
using CertAdmin.Application.Features.Admin;

namespace CertAdmin.Application.Features.AdminDiagnostics;

public interface ICompanyDiagnosticsQuery
{
    Task<CompanyDiagnosticsResultDto> GetCompanyDiagnosticsAsync(
        int? companyId,
        string? orgNumber,
        string? customerNumber,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The three paged methods share the same company id, page and pageSize parameters and differ
    /// only in the page dto type they return.
    /// </summary>
    Task<CompanyHeldApprovalsPageDto> GetCompanyHeldApprovalsAsync(
        int companyId,
        int page,
        int pageSize,
        CancellationToken cancellationToken = default);

    Task<CompanyManufacturerUsagesPageDto> GetCompanyManufacturerUsagesAsync(
        int companyId,
        int page,
        int pageSize,
        CancellationToken cancellationToken = default);

    Task<CompanyContactsPageDto> GetCompanyContactsAsync(
        int companyId,
        int page,
        int pageSize,
        CancellationToken cancellationToken = default);
}
