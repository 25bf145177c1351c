/*
 * Declares the company read side. Several list shapes are filtered by search and an
 * includeInactive flag that defaults to false. A paged list and a CSV export share one parameters
 * object. There is also an audit lookup and a nullable read of a single company.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Companies;

public interface ICompanyReadModel
{
    Task<List<CompanyListDto>> GetCompaniesAsync(
        string? search,
        bool includeInactive = false,
        CancellationToken cancellationToken = default);

    Task<List<CompanyListPageDto>> GetCompaniesForListPageAsync(
        string? search,
        bool includeInactive = false,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The paged list takes a parameters object instead of search and includeInactive.
    /// </summary>
    Task<CompanyListPageResultDto> GetCompaniesListPageAsync(
        CompanyListPageParams parameters,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same parameters type as the paged list and returns raw bytes, so one set of
    /// filters drives both the page and the export.
    /// </summary>
    Task<byte[]> ExportCompaniesCsvAsync(
        CompanyListPageParams parameters,
        CancellationToken cancellationToken = default);

    Task<List<CompanyListSimpleDto>> GetCompaniesSimpleAsync(
        string? search,
        bool includeInactive = false,
        CancellationToken cancellationToken = default);

    Task<List<CompanySimpleDto>> GetCompanyAuditLookupAsync(
        CancellationToken cancellationToken = default);

    Task<CompanyDto?> GetCompanyAsync(
        int id,
        CancellationToken cancellationToken = default);
}

/// <summary>
/// Repeats the member names of CompanyListFilterField but is a separate type, so adding a field to
/// one does not add it to the other.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CompanyListSortField
{
    Name,
    OrgNumber,
    Country,
    ContactCount,
    ApprovalCount,
    ValidApprovalCount,
    ProductCount
}
