/*
 * Defines the inputs and outputs of product documentation chart counts. A request names the
 * snapshot months, a live period, and whether group breakdowns are wanted. The result holds the
 * approval types with their codes, a snapshot source for each date, and counts per period and
 * type, optionally split by category and group. A fixed list sets which approval types count as
 * product documentation.
 */
using System.Collections.Generic;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Reports;

public static class ProductDocumentationApprovalTypes
{
    public static IReadOnlyList<ApprovalTypeId> All { get; } =
    [
        ApprovalTypeId.PS,
        ApprovalTypeId.PV,
        ApprovalTypeId.PI,
        ApprovalTypeId.PD,
        ApprovalTypeId.PTov,
        ApprovalTypeId.PO,
        ApprovalTypeId.PTo,
        ApprovalTypeId.PSM,
        ApprovalTypeId.PK
    ];
}

public sealed record ProductDocumentationSeriesCountsRequest(
    IReadOnlyList<DateTime> SnapshotMonths,
    ProductDocumentationLivePeriod LivePeriod,
    bool IncludeGroups);

public sealed record ProductDocumentationLivePeriod(
    DateTime PeriodStart,
    DateTime IssuedUntil);

public sealed record ProductDocumentationSeriesCounts(
    IReadOnlyList<ProductDocumentationApprovalType> ApprovalTypes,
    IReadOnlyDictionary<DateTime, ProductDocumentationSnapshotSource> SnapshotSources,
    IReadOnlyList<ProductDocumentationTypeCount> TypeCounts,
    IReadOnlyList<ProductDocumentationGroupCount> GroupCounts);

public sealed record ProductDocumentationApprovalType(
    ApprovalTypeId Id,
    string Code);

public sealed record ProductDocumentationTypeCount(
    DateTime PeriodStart,
    ApprovalTypeId ApprovalTypeId,
    int Count);

public sealed record ProductDocumentationGroupCount(
    DateTime PeriodStart,
    ApprovalSnapshotCategory Category,
    ApprovalTypeId ApprovalTypeId,
    int? GroupId,
    string? GroupName,
    int Count);
