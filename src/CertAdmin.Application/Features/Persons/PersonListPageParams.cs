/*
 * Request for one page of the person list: search text, paging, sort, filters and optional CSV
 * export, each bounded by validation attributes.
 */
using CertAdmin.Application.Common.ListPages;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Persons;

public class PersonListPageParams
{
    [StringLength(200)]
    public string? Search { get; set; }

    /// <summary>
    /// PageSize defaults to 50 and must lie between 1 and 100; PageIndex starts at 0 and may not be
    /// negative.
    /// </summary>
    [Range(1, 100)]
    public int PageSize { get; set; } = 50;

    [Range(0, int.MaxValue)]
    public int PageIndex { get; set; }

    [EnumDataType(typeof(PersonListSortField))]
    public PersonListSortField SortField { get; set; }

    [EnumDataType(typeof(ListPageSortDirection))]
    public ListPageSortDirection SortDirection { get; set; }

    [NonNullCollection]
    public List<PersonListFilter> Filters { get; set; } = [];

    public ListPageCsvExportOptions? CsvExport { get; set; }
}

public class PersonListFilter : IValidatableObject
{
    [EnumDataType(typeof(PersonListFilterField))]
    public PersonListFilterField Field { get; set; }

    [EnumDataType(typeof(ListPageFilterOperator))]
    public ListPageFilterOperator Operator { get; set; }

    [StringLength(200)]
    public string? Value { get; set; }

    /// <summary>
    /// Cross-field check: when the operator needs a value, a null, empty or whitespace Value yields
    /// one error tied to the Value member; otherwise nothing is returned.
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
