/*
 * Declares reads over monthly approval snapshots. Counts are available by year, by month range, by
 * single month and in batch, with date bounds and available years alongside. Type counts, group
 * counts, the earliest date and available years each come in a compact form and in a legacy or
 * unprefixed form, so a caller chooses which store a read uses.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ApprovalSnapshots;

public interface IApprovalSnapshotQuery
{
    /// <summary>
    /// The approval type id is optional and defaults to null here, while the range and single-month
    /// counts require it.
    /// </summary>
    Task<int> GetSnapshotCountAsync(
        int year,
        ApprovalTypeId? approvalTypeId = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Both months fall in the one year given first, so a range that spans two years needs two
    /// calls.
    /// </summary>
    Task<int> GetSnapshotCountForMonthsAsync(
        int year,
        ApprovalTypeId approvalTypeId,
        int startMonth,
        int endMonth,
        CancellationToken cancellationToken = default);

    Task<DateTime?> GetLatestSnapshotDateAsync(CancellationToken cancellationToken = default);
    Task<DateTime?> GetEarliestSnapshotDateAsync(CancellationToken cancellationToken = default);
    Task<DateTime?> GetEarliestCompactSnapshotDateAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// The argument order differs from the range method: year, then month, then type id.
    /// </summary>
    Task<int> GetSnapshotCountForMonthAsync(
        int year,
        int month,
        ApprovalTypeId approvalTypeId,
        CancellationToken cancellationToken = default);

    Task<List<int>> GetAvailableYearsAsync(CancellationToken cancellationToken = default);
    Task<List<int>> GetCompactAvailableYearsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Batch form keyed by a (year, month, approvalTypeId) tuple, so a lookup needs all three parts
    /// and not just the month.
    /// </summary>
    Task<Dictionary<(int year, int month, ApprovalTypeId approvalTypeId), int>> GetSnapshotCountsForMonthsAsync(
        List<(int year, int month)> monthDates,
        List<ApprovalTypeId> approvalTypeIds,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes months as DateTime values rather than year and month tuples, and returns a list
    /// instead of a dictionary.
    /// </summary>
    Task<List<ApprovalSnapshotTypeCount>> GetCompactTypeCountsAsync(
        List<DateTime> snapshotMonths,
        List<ApprovalTypeId> approvalTypeIds,
        CancellationToken cancellationToken = default);

    Task<List<ApprovalSnapshotTypeCount>> GetLegacyTypeCountsAsync(
        List<DateTime> snapshotMonths,
        List<ApprovalTypeId> approvalTypeIds,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Group counts take only months, with no approval type filter.
    /// </summary>
    Task<List<ApprovalSnapshotGroupCount>> GetCompactGroupCountsAsync(
        List<DateTime> snapshotMonths,
        CancellationToken cancellationToken = default);

    Task<List<ApprovalSnapshotGroupCount>> GetLegacyGroupCountsAsync(
        List<DateTime> snapshotMonths,
        CancellationToken cancellationToken = default);
}
