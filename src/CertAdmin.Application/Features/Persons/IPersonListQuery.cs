/*
 * Person list contract: searched lists that can include employees, a paged list, and a CSV export,
 * with sort and filter fields serialized by name. The filter enum puts FirstName before LastName,
 * unlike the sort enum, so the same numbers name different fields.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Persons;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PersonListSortField
{
    LastName,
    FirstName,
    Email,
    PrivateEmail,
    CompanyName,
    ContactCount
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PersonListFilterField
{
    FirstName,
    LastName,
    Email,
    PrivateEmail,
    CompanyName,
    ContactCount
}

public interface IPersonListQuery
{
    /// <summary>
    /// includeEmployees defaults to false on both searched lists.
    /// </summary>
    Task<List<PersonListDto>> GetPersons(
        string? search,
        bool includeEmployees = false,
        CancellationToken cancellationToken = default);

    Task<List<PersonListPageDto>> GetPersonsForListPage(
        string? search,
        bool includeEmployees = false,
        CancellationToken cancellationToken = default);

    Task<PersonListPageResultDto> GetPersonsListPageAsync(
        PersonListPageParams parameters,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The export takes the page parameters and returns the CSV as bytes.
    /// </summary>
    Task<byte[]> ExportPersonsCsvAsync(
        PersonListPageParams parameters,
        CancellationToken cancellationToken = default);
}
