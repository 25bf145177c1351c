/*
 * Declares a writer that fills in the snapshot for one month. Its result outcome separates
 * creation, legacy repair, compact repair and an already complete month.
 */
namespace CertAdmin.Application.Features.ApprovalSnapshots;

public enum ApprovalSnapshotWriteOutcome
{
    Created,
    RepairedLegacy,
    RepairedCompact,
    AlreadyComplete
}

public interface IApprovalSnapshotWriter
{
    Task<ApprovalSnapshotWriteResult> CreateMissingSnapshotAsync(
        DateTime snapshotMonth,
        CancellationToken cancellationToken);
}
