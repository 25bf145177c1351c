/*
 * Holds the project shapes passed in and out of the application layer. ProjectDto carries full
 * detail with nested approvals and fee history. ProjectListDto is a flat row. ProjectListFilter
 * checks one list filter, the page records hold paged rows with their counts, and ProjectSimpleDto
 * carries only an id, a name and a flag.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Common.ListPages;
using CertAdmin.Application.Features.Employees;
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.Projects;

public class ProjectDto
{
    public int Id { get; set; }

    [Required] public string Number { get; set; }

    public string Name { get; set; }

    public string Comment { get; set; }

    public EmployeeDto ProjectManager { get; set; }
    /// <summary>
    /// Carries the manager's id next to the nested ProjectManager object, so a caller can set or
    /// clear the manager by id alone.
    /// </summary>
    public int? ProjectManagerId { get; set; }
    public int? ControlFee { get; set; }
    public List<ControlFees.HistoricalControlFeeDto> HistoricalControlFees { get; set; }
    public List<Common.Contracts.ApprovalDto> InitialProjectApprovals { get; set; }
    public List<ProductApprovalDto> ControlProjectApprovals { get; set; }
}

public class ProjectListDto
{
    public int Id { get; set; }

    public string Number { get; set; }

    public string Name { get; set; }

    public string Comment { get; set; }

    public int? ProjectManagerId { get; set; }
    public string ProjectManagerName { get; set; }

    public int? ControlFee { get; set; }

    /// <summary>
    /// In the list row this holds a nullable number rather than the approval lists that ProjectDto
    /// carries.
    /// </summary>
    public int? InitialProjectApprovals { get; set; }

    public int? ControlProjectApprovals { get; set; }
}

public class ProjectListFilter : IValidatableObject
{
    [EnumDataType(typeof(ProjectListFilterField))]
    public ProjectListFilterField Field { get; set; }

    [EnumDataType(typeof(ListPageFilterOperator))]
    public ListPageFilterOperator Operator { get; set; }

    [StringLength(200)]
    public string Value { get; set; }

    /// <summary>
    /// Runs alongside the attribute checks. It yields nothing when the operator takes no value.
    /// Otherwise a null, empty or whitespace-only Value gives one error tied to the Value member.
    /// </summary>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        if (ListPageValidation.RequiresValue(Operator) && string.IsNullOrWhiteSpace(Value))
        {
            yield return new ValidationResult("A filter value is required for the selected operator.", [nameof(Value)]);
        }
    }
}

public sealed record ProjectPagedLookupPage<T>(
    List<T> Items,
    int TotalCount,
    int TotalPages,
    int CurrentPage);

public class ProjectListPageResultDto
{
    /// <summary>
    /// Starts as an empty list, so a result built without rows never has null Rows.
    /// </summary>
    public List<ProjectListDto> Rows { get; set; } = [];
    public int TotalCount { get; set; }
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
}

public class ProjectSimpleDto
{
    public int Id { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Nullable, so a missing value stays apart from an explicit false.
    /// </summary>
    public bool? ControlProject { get; set; }
}
