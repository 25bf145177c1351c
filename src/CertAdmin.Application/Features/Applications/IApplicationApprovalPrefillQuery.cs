/*
 * Declares prefill lookups: a nullable source for an application id under a read access scope, a
 * company resolution from an optional resolved id or org number, and a nullable discipline id
 * found by name.
 */
namespace CertAdmin.Application.Features.Applications;

public interface IApplicationApprovalPrefillQuery
{
    Task<ApplicationPrefillSource?> GetSourceAsync(
        Guid id,
        ApplicationReadAccessScope accessScope,
        CancellationToken cancellationToken = default);

    Task<ApplicationCompanyResolution> ResolveCompanyAsync(
        int? resolvedCompanyId,
        string? orgNumber,
        CancellationToken cancellationToken = default);

    Task<int?> ResolveDisciplineIdByNameAsync(string disciplineName, CancellationToken cancellationToken = default);
}
