/*
 * Defines the paged product-approval list query and the fields its filters and sorts may name.
 * Both enums are written to JSON by member name.
 */
using System.Text.Json.Serialization;
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalListPageQuery
{
    /// <summary>
    /// Takes ProductApprovalListPageParams, the same type the CSV export takes, so a change to that
    /// type affects both.
    /// </summary>
    Task<ProductApprovalListPageDto> GetProductApprovalsPageAsync(
        ProductApprovalListPageParams parameters,
        CancellationToken cancellationToken = default);
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProductApprovalListFilterField
{
    Code,
    Name,
    HolderName,
    CprGroups,
    ApprovalStatus,
    ApprovalOfficerName,
    ControlProjectManagerName,
    HeadOfResearchName,
    RevisionOfficerName,
    ApplicationDate,
    IssuedDate,
    RevisedDate,
    RevokedDate,
    RevocedDate,
    ValidToDate
}

/// <summary>
/// Has the same fifteen members, in the same order, as the filter enum, so every filterable field
/// is also sortable.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProductApprovalListSortField
{
    Code,
    Name,
    HolderName,
    CprGroups,
    ApprovalStatus,
    ApprovalOfficerName,
    ControlProjectManagerName,
    HeadOfResearchName,
    RevisionOfficerName,
    ApplicationDate,
    IssuedDate,
    RevisedDate,
    RevokedDate,
    RevocedDate,
    ValidToDate
}
