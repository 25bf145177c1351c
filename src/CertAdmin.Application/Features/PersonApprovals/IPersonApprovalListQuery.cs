/*
 * Person approval list contract: an unpaged filtered list, a paged list, and a CSV export returned
 * as bytes. The sort and filter enums list the same members in the same order, so their numeric
 * values match.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.PersonApprovals;

/// <summary>
/// Both field enums are converted to and from JSON by member name, so a rename changes what clients
/// must send.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PersonApprovalListSortField
{
    Code,
    Name,
    CompanyName,
    CountryName,
    Discipline,
    Scope,
    Standard,
    IssuedDate,
    RevisedDate,
    RevokedDate,
    RevocedDate,
    ValidToDate,
    MissingInvoiceInfo,
    ApprovalStatus
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PersonApprovalListFilterField
{
    Code,
    Name,
    CompanyName,
    CountryName,
    Discipline,
    Scope,
    Standard,
    IssuedDate,
    RevisedDate,
    RevokedDate,
    RevocedDate,
    ValidToDate,
    MissingInvoiceInfo,
    ApprovalStatus
}

public interface IPersonApprovalListQuery
{
    /// <summary>
    /// Here status is a plain int and the discipline id is optional, while the paged call takes a
    /// single parameters object.
    /// </summary>
    Task<IEnumerable<PersonApprovalListDto>> GetPersonApprovalsAsync(
        string? search,
        int status,
        int? disciplineId,
        CancellationToken cancellationToken);

    Task<PersonApprovalListPageDto> GetPersonApprovalsPageAsync(
        PersonApprovalListPageParams parameters,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The export takes the same parameters as the paged call and returns the CSV as a byte array.
    /// </summary>
    Task<byte[]> ExportPersonApprovalsCsvAsync(
        PersonApprovalListPageParams parameters,
        CancellationToken cancellationToken = default);
}
