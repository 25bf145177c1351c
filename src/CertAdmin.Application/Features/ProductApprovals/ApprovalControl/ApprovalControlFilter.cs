using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Common.ListPages;

namespace CertAdmin.Application.Features.ProductApprovals.ApprovalControl;

/// <summary>
/// The criteria of the approval-control list: a search, an issue and column filters. A batch selection
/// uses them to select every approval the list shows.
/// </summary>
public class ApprovalControlFilter
{
    [StringLength(200)]
    public string? Search { get; set; }

    [EnumDataType(typeof(ApprovalControlIssueFilter))]
    public ApprovalControlIssueFilter Issue { get; set; }

    [NonNullCollection]
    public List<ApprovalControlListFilter> Filters { get; set; } = [];
}

public class ApprovalControlListFilter : IValidatableObject
{
    [EnumDataType(typeof(ApprovalControlFilterField))]
    public ApprovalControlFilterField Field { get; set; }

    [EnumDataType(typeof(ListPageFilterOperator))]
    public ListPageFilterOperator Operator { get; set; }

    [StringLength(200)]
    public string? Value { get; set; }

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

/// <summary>One page of the approval-control list.</summary>
public class ApprovalControlListPageParams : ApprovalControlFilter
{
    [Range(1, 100)]
    public int PageSize { get; set; } = 50;

    [Range(0, int.MaxValue)]
    public int PageIndex { get; set; }

    [EnumDataType(typeof(ApprovalControlSortField))]
    public ApprovalControlSortField SortField { get; set; }

    [EnumDataType(typeof(ListPageSortDirection))]
    public ListPageSortDirection SortDirection { get; set; }
}

/// <summary>
/// The counts of the approval-control issues, one for each <see cref="ApprovalControlIssueFilter"/>; the caller's
/// query fills it.
/// </summary>
public sealed class ApprovalControlSummaryDto
{
    public int TotalCount { get; set; }

    public int UnresolvedCount { get; set; }

    public int DirectAssigneesOnlyCount { get; set; }

    public int ExcludedCount { get; set; }

    public int DirectWithoutAssigneeCount { get; set; }

    public int FormerEmployeeRelationCount { get; set; }

    public int CrossResearchGroupCount { get; set; }
}
