/*
 * Data shapes for an admin view of product approvals: a paged list of rows with a summary, and a
 * batch action over a selection of approvals. A batch request names an action, a filter plus
 * explicit approval ids, an optional head-of-research id, reason and preview token. The preview
 * reply returns counts and a token, and the result reply returns only counts.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Common.ListPages;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals.ApprovalControl;

public sealed class ApprovalControlListPageDto
{
    public List<ApprovalControlListRowDto> Rows { get; set; } = [];

    public int TotalCount { get; set; }

    public int PageIndex { get; set; }

    public int PageSize { get; set; }

    /// <summary>
    /// Starts as an empty summary rather than null, so the property is never null unless it is set
    /// to null.
    /// </summary>
    public ApprovalControlSummaryDto Summary { get; set; } = new();
}

public sealed class ApprovalControlListRowDto
{
    public int Id { get; set; }

    public string Code { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public ApprovalTypeId ApprovalTypeId { get; set; }

    public string ApprovalStatusName { get; set; } = string.Empty;

    public string? HolderName { get; set; }

    public DateTime? ValidToDate { get; set; }

    public int? ApprovalOfficerId { get; set; }

    public string? ApprovalOfficerName { get; set; }

    public int? HeadOfResearchId { get; set; }

    public string? HeadOfResearchName { get; set; }

    public int? RevisionOfficerId { get; set; }

    public string? RevisionOfficerName { get; set; }

    public int? QualityAssurerId { get; set; }

    public string? QualityAssurerName { get; set; }

    public int? ControlProjectId { get; set; }

    public int? ControlProjectManagerId { get; set; }

    public string? ControlProjectManagerName { get; set; }

    public RevisionPortfolioRoutingMode RevisionPortfolioRoutingMode { get; set; }

    public string? RevisionPortfolioRoutingReason { get; set; }

    public bool IsUnresolved { get; set; }

    public bool DirectRoutingWithoutAssignee { get; set; }

    public bool HasFormerEmployeeRelation { get; set; }

    public bool HasCrossResearchGroupRelation { get; set; }
}

public sealed class ApprovalControlSelection
{
    public ApprovalControlFilter Filter { get; set; }

    [NonNullCollection]
    public List<int> ApprovalIds { get; set; } = [];
}

public sealed class ApprovalControlBatchRequest
{
    /// <summary>
    /// Validation rejects numeric values that are not defined members of the enum, such as an
    /// integer cast to it that matches no declared name.
    /// </summary>
    [EnumDataType(typeof(ApprovalControlAction))]
    public ApprovalControlAction Action { get; set; }

    public ApprovalControlSelection Selection { get; set; } = new();

    /// <summary>
    /// DataAnnotations skips Range on null, so leaving the id out passes validation, while a
    /// supplied 0 or a negative value fails.
    /// </summary>
    [Range(1, int.MaxValue)]
    public int? HeadOfResearchId { get; set; }

    /// <summary>
    /// A null reason passes validation; a text of 501 characters fails it.
    /// </summary>
    [StringLength(500)]
    public string? Reason { get; set; }

    public string? PreviewToken { get; set; }
}

public sealed class ApprovalControlBatchPreviewDto
{
    public int MatchedCount { get; set; }

    public int ChangedCount { get; set; }

    /// <summary>
    /// Count of head-of-research assignments the previewed action would remove, reported beside the
    /// matched and changed counts.
    /// </summary>
    public int HeadOfResearchAssignmentsRemoved { get; set; }

    public string PreviewToken { get; set; } = string.Empty;
}

public sealed class ApprovalControlBatchResultDto
{
    public int MatchedCount { get; set; }

    public int ChangedCount { get; set; }
}
