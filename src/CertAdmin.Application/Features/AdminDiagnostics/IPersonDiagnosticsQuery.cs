/*
 * Declares person diagnostics: one lookup by nullable id or email, and three paged listings by
 * person id covering approval usages, holder-contact usages and company links.
 */
using CertAdmin.Application.Features.Admin;

namespace CertAdmin.Application.Features.AdminDiagnostics;

public interface IPersonDiagnosticsQuery
{
    Task<PersonDiagnosticsResultDto> GetPersonDiagnosticsAsync(
        int? personId,
        string? email,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The three paged methods take the same person id, page and pageSize parameters; only the page
    /// dto type they return differs.
    /// </summary>
    Task<PersonApprovalUsagesPageDto> GetPersonApprovalUsagesAsync(
        int personId,
        int page,
        int pageSize,
        CancellationToken cancellationToken = default);

    Task<PersonHolderContactUsagesPageDto> GetPersonHolderContactUsagesAsync(
        int personId,
        int page,
        int pageSize,
        CancellationToken cancellationToken = default);

    Task<PersonCompanyLinksPageDto> GetPersonCompanyLinksAsync(
        int personId,
        int page,
        int pageSize,
        CancellationToken cancellationToken = default);
}
