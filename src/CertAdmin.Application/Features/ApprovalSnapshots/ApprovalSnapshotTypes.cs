using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ApprovalSnapshots;

/// <summary>What writing a month's snapshot did.</summary>
public sealed record ApprovalSnapshotWriteResult(DateTime SnapshotMonth, ApprovalSnapshotWriteOutcome Outcome);

/// <summary>How many approvals of a type a month's snapshot holds.</summary>
public sealed record ApprovalSnapshotTypeCount(DateTime SnapshotMonth, ApprovalTypeId ApprovalTypeId, int Count);

/// <summary>How many approvals of a type and group a month's snapshot holds.</summary>
public sealed record ApprovalSnapshotGroupCount(
    DateTime SnapshotMonth,
    ApprovalSnapshotCategory Category,
    ApprovalTypeId ApprovalTypeId,
    int? GroupId,
    string? GroupName,
    int Count);

/// <summary>
/// Writes the first snapshot (of the current month) when there is none yet.
/// </summary>
public sealed class CreateInitialApprovalSnapshotOperation(
    IApprovalSnapshotQuery query,
    IApprovalSnapshotWriter writer,
    TimeProvider timeProvider)
{
    /// <summary>The written snapshot, or null when snapshots exist already.</summary>
    public async Task<ApprovalSnapshotWriteResult?> ExecuteAsync(CancellationToken cancellationToken)
    {
        if (await query.GetLatestSnapshotDateAsync(cancellationToken) is not null)
        {
            return null;
        }

        var now = timeProvider.GetLocalNow();
        return await writer.CreateMissingSnapshotAsync(new DateTime(now.Year, now.Month, 1), cancellationToken);
    }
}
