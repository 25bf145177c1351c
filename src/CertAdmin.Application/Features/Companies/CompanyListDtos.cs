/*
 * Shapes the company list request and response: paging, sorting, status tab, column filters and an
 * optional CSV export, with data annotations that bound each request field.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Common.ListPages;

namespace CertAdmin.Application.Features.Companies;

// The company lists that the caller's read model fills; this layer reads no member of the rows.

public class CompanyListDto;

public class CompanyListPageDto;

public class CompanyListSimpleDto;

public class CompanySimpleDto;

public class CompanyListPageResultDto
{
    public List<CompanyListPageDto> Rows { get; set; } = [];
    public int TotalCount { get; set; }
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
}

/// <summary>
/// Data-annotation validation enforces the bounds: Search and filter values may be up to 200
/// characters, PageSize runs from 1 to 100 with 50 when omitted, and PageIndex starts at 0.
/// </summary>
public class CompanyListPageParams
{
    [StringLength(200)]
    public string? Search { get; set; }

    [EnumDataType(typeof(CompanyListStatusTab))]
    public CompanyListStatusTab StatusTab { get; set; }

    [Range(1, 100)]
    public int PageSize { get; set; } = 50;

    [Range(0, int.MaxValue)]
    public int PageIndex { get; set; }

    [EnumDataType(typeof(CompanyListSortField))]
    public CompanyListSortField SortField { get; set; }

    [EnumDataType(typeof(ListPageSortDirection))]
    public ListPageSortDirection SortDirection { get; set; }

    [NonNullCollection]
    public List<CompanyListFilter> Filters { get; set; } = [];

    public ListPageCsvExportOptions? CsvExport { get; set; }
}

public class CompanyListFilter : IValidatableObject
{
    [EnumDataType(typeof(CompanyListFilterField))]
    public CompanyListFilterField Field { get; set; }

    [EnumDataType(typeof(ListPageFilterOperator))]
    public ListPageFilterOperator Operator { get; set; }

    [StringLength(200)]
    public string? Value { get; set; }

    /// <summary>
    /// Adds one error, tied to Value, when ListPageValidation says the chosen operator needs a
    /// value and Value is null, empty or whitespace. Operators that need no value accept any Value.
    /// </summary>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        if (ListPageValidation.RequiresValue(Operator) && string.IsNullOrWhiteSpace(Value))
        {
            yield return new ValidationResult(
                "A filter value is required for the selected operator.",
                [nameof(Value)]);
        }
    }
}

/// <summary>Links an existing person to a company as a contact.</summary>
public sealed class CompanyContactLinkCommandDto
{
    /// <summary>
    /// This is an int, so a request without it binds to 0 rather than null.
    /// </summary>
    public int PersonId { get; set; }
}
