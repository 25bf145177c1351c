/*
 * Read contract for reference lists used across features: scopes, all or per approval discipline,
 * then approval types and statuses, countries, Cpr groups, follow-up frequencies, results and
 * types, and groups. Every method requires a cancellation token, with no default.
 */
using CertAdmin.Application.Features.Addresses;
using CertAdmin.Application.Features.FollowUps;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.ProductGroups;

namespace CertAdmin.Application.Features.Lookup;

public interface ILookupQuery
{
    Task<List<ScopeDto>> GetScopesAsync(CancellationToken cancellationToken);
    /// <summary>
    /// Returns the scopes for one approval discipline id. The unfiltered list comes from
    /// GetScopesAsync.
    /// </summary>
    Task<List<ScopeDto>> GetScopesForApprovalDisciplineAsync(
        int approvalDisciplineId,
        CancellationToken cancellationToken);
    Task<List<ApprovalTypeDto>> GetApprovalTypesAsync(CancellationToken cancellationToken);
    Task<List<ApprovalStatusDto>> GetApprovalStatusesAsync(CancellationToken cancellationToken);
    Task<List<CountryDto>> GetCountriesAsync(CancellationToken cancellationToken);
    Task<List<CprGroupDto>> GetCprGroupsAsync(CancellationToken cancellationToken);
    Task<List<FollowUpFrequencyDto>> GetFollowUpFrequenciesAsync(CancellationToken cancellationToken);
    Task<List<FollowUpResultDto>> GetFollowUpResultsAsync(CancellationToken cancellationToken);
    Task<List<FollowUpTypeDto>> GetFollowUpTypesAsync(CancellationToken cancellationToken);
    Task<List<GroupDto>> GetGroupsAsync(CancellationToken cancellationToken);
}
