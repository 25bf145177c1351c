/*
 * Query parameters for the product approval list page and its column filters, checked by data
 * annotations. They cover bounded search strings, enum checks, positive ids, a page size from 1 to
 * 100 defaulting to 50, and a non-null filter list. Each filter also validates itself, requiring a
 * non-whitespace value when its operator needs one.
 */
using CertAdmin.Application.Common.ListPages;
using CertAdmin.Domain.Utility;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalListPageParams
{
    [StringLength(200)]
    public string? Search { get; set; }
    [EnumDataType(typeof(ApprovalTypeId))]
    public ApprovalTypeId Type { get; set; }
    /// <summary>
    /// Status allows 0, unlike the optional id filters, which must be at least 1 when given; a null
    /// id passes Range.
    /// </summary>
    [Range(0, int.MaxValue)]
    public int Status { get; set; }
    [StringLength(200)]
    public string? Accredited { get; set; }
    [Range(1, int.MaxValue)]
    public int? HeadOfResearchId { get; set; }
    public DateTime? ExpireDate { get; set; }
    [Range(1, int.MaxValue)]
    public int? ControlProjectManagerId { get; set; }
    [Range(1, int.MaxValue)]
    public int? ApprovalOfficerId { get; set; }
    [Range(1, 100)]
    public int PageSize { get; set; } = 50;
    /// <summary>
    /// Zero is allowed, so the first page is index 0.
    /// </summary>
    [Range(0, int.MaxValue)]
    public int PageIndex { get; set; }
    [EnumDataType(typeof(ProductApprovalListSortField))]
    public ProductApprovalListSortField SortField { get; set; }
    [EnumDataType(typeof(ListPageSortDirection))]
    public ListPageSortDirection SortDirection { get; set; }
    [NonNullCollection]
    public List<ProductApprovalListFilter> Filters { get; set; } = [];
    public ListPageCsvExportOptions? CsvExport { get; set; }
}

public class ProductApprovalListFilter : IValidatableObject
{
    [EnumDataType(typeof(ProductApprovalListFilterField))]
    public ProductApprovalListFilterField Field { get; set; }
    [EnumDataType(typeof(ApprovalListFilterOperator))]
    public ApprovalListFilterOperator Operator { get; set; }
    [StringLength(200)]
    public string? Value { get; set; }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        // RequiresValue decides per operator. With requiresNonWhitespace true, a value of only
        // spaces fails just like a missing one.
        if (ListPageValidation.RequiresValue(Operator, requiresNonWhitespace: true) && string.IsNullOrWhiteSpace(Value))
        {
            yield return new ValidationResult(
                "A filter value is required for the selected operator.",
                [nameof(Value)]);
        }
    }
}
