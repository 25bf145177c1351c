/*
 * Carries person-approval data between callers and queries: a scope link, a page of list rows, the
 * list's paging, sort and filter parameters, and the fields an update may change. Data annotations
 * check the list parameters and their filters, and each filter also checks its own value against
 * its operator.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using CertAdmin.Application.Common.ListPages;
using CertAdmin.Application.Features.Lookup;

namespace CertAdmin.Application.Features.PersonApprovals;

/// <summary>A scope of a person approval; the caller's queries fill it.</summary>
public class PersonApprovalScopeDto
{
    public int PersonApprovalId { get; set; }
    public int ScopeId { get; set; }
    public ScopeDto? Scope { get; set; }
}

/// <summary>A row of the person-approval list; the caller's queries fill it.</summary>
public class PersonApprovalListDto;

public class PersonApprovalListPageDto
{
    public int TotalCount { get; set; }
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public List<PersonApprovalListDto> Rows { get; set; } = [];
}

public class PersonApprovalListPageParams
{
    [StringLength(200)]
    public string? Search { get; set; }

    [Range(0, int.MaxValue)]
    public int Status { get; set; }

    /// <summary>
    /// Null means no discipline filter; Range lets null pass, so only a given id below 1 fails.
    /// </summary>
    [Range(1, int.MaxValue)]
    public int? DisciplineId { get; set; }

    [Range(1, 100)]
    public int PageSize { get; set; } = 50;

    /// <summary>
    /// Accepts 0, so the first page is index 0 rather than 1.
    /// </summary>
    [Range(0, int.MaxValue)]
    public int PageIndex { get; set; }

    /// <summary>
    /// EnumDataType rejects a number that names no member of the enum, which a plain enum property
    /// would accept.
    /// </summary>
    [EnumDataType(typeof(PersonApprovalListSortField))]
    public PersonApprovalListSortField SortField { get; set; }

    [EnumDataType(typeof(ListPageSortDirection))]
    public ListPageSortDirection SortDirection { get; set; }

    [NonNullCollection]
    public List<PersonApprovalListFilter> Filters { get; set; } = [];

    public ListPageCsvExportOptions? CsvExport { get; set; }
}

public class PersonApprovalListFilter : IValidatableObject
{
    [EnumDataType(typeof(PersonApprovalListFilterField))]
    public PersonApprovalListFilterField Field { get; set; }

    [EnumDataType(typeof(ApprovalListFilterOperator))]
    public ApprovalListFilterOperator Operator { get; set; }

    [StringLength(200)]
    public string? Value { get; set; }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        // Whether a value is needed depends on the operator, so the check runs here rather than as
        // an attribute; a null, empty or whitespace value fails for operators that need one, and
        // the error is tied to Value.
        if (ListPageValidation.RequiresValue(Operator, requiresNonWhitespace: true) && string.IsNullOrWhiteSpace(Value))
        {
            yield return new ValidationResult(
                "A filter value is required for the selected operator.",
                [nameof(Value)]);
        }
    }
}

/// <summary>The approval fields of a person approval that an update may change.</summary>
public class PersonApprovalUpdateDto
{
    public int? EmployerId { get; set; }
    public int? StandardId { get; set; }

    [Required]
    public string Number { get; set; } = null!;

    public string? Accredited { get; set; }

    /// <summary>
    /// Required alone cannot fail on an int, which is never null; JsonRequired makes deserializing
    /// fail when the property is missing from the JSON instead of leaving it 0.
    /// </summary>
    [Required]
    [JsonRequired]
    public int IssuerId { get; set; }

    [Required]
    [JsonRequired]
    public int ApprovalStatusId { get; set; }

    public string? StatusChangedBy { get; set; }
    public DateTime? ApplicationDate { get; set; }
    public DateTime? IssuedDate { get; set; }
    public DateTime? ValidToDate { get; set; }
    public string? Comment { get; set; }
    public List<int>? ScopeIds { get; set; }

    [Required]
    [JsonRequired]
    public int ApprovalDisciplineId { get; set; }
}
