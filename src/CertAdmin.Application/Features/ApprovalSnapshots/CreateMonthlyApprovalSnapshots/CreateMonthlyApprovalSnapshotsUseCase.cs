/*
 * Walks month by month from the month after the latest snapshot up to and including the current
 * local month, asking the writer for each month in turn and returning one result per month.
 */
namespace CertAdmin.Application.Features.ApprovalSnapshots.CreateMonthlyApprovalSnapshots;

/// <summary>
/// Writes the snapshot of the current month, and of every month missing since the latest snapshot.
/// </summary>
public sealed class CreateMonthlyApprovalSnapshotsUseCase(
    IApprovalSnapshotQuery query,
    IApprovalSnapshotWriter writer,
    TimeProvider timeProvider)
{
    public async Task<IReadOnlyList<ApprovalSnapshotWriteResult>> ExecuteAsync(CancellationToken cancellationToken)
    {
        var now = timeProvider.GetLocalNow();
        var currentMonth = new DateTime(now.Year, now.Month, 1);
        var latest = await query.GetLatestSnapshotDateAsync(cancellationToken);
        // With no snapshot, or a latest one not before the current month, only the current month
        // is written; a latest three months back gives three writes.
        var month = latest is DateTime latestDate && latestDate < currentMonth
            ? new DateTime(latestDate.Year, latestDate.Month, 1).AddMonths(1)
            : currentMonth;

        var results = new List<ApprovalSnapshotWriteResult>();
        // Both sides are first-of-month values, so the comparison steps by whole months and
        // includes the current one.
        for (; month <= currentMonth; month = month.AddMonths(1))
        {
            results.Add(await writer.CreateMissingSnapshotAsync(month, cancellationToken));
        }

        return results;
    }
}
