/*
 * Names the fields an approval-control list can be filtered and sorted by, and the issue
 * categories a filter can pick. Each enum is written to JSON by member name, so renaming a member
 * changes what clients send and receive.
 */
using System.Text.Json.Serialization;
using CertAdmin.Application.Common.Contracts;
using Microsoft.Extensions.Logging;

namespace CertAdmin.Application.Features.ProductApprovals.ApprovalControl;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApprovalControlFilterField
{
    Code,
    Name,
    HolderName,
    ApprovalTypeId,
    HeadOfResearchName,
    RevisionOfficerName,
    QualityAssurerName,
    ControlProjectManagerName,
    ApprovalOfficerName,
    RoutingMode,
    Issue,
    ValidToDate
}

/// <summary>
/// Sorting takes a subset of the filter fields: ApprovalTypeId, ApprovalOfficerName and Issue can
/// be filtered but not sorted, and RoutingMode comes last here.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApprovalControlSortField
{
    Code,
    Name,
    HolderName,
    HeadOfResearchName,
    RevisionOfficerName,
    QualityAssurerName,
    ControlProjectManagerName,
    ValidToDate,
    RoutingMode
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ApprovalControlIssueFilter
{
    All,
    Unresolved,
    DirectAssigneesOnly,
    Excluded,
    DirectWithoutAssignee,
    FormerEmployeeRelation,
    CrossResearchGroup
}
