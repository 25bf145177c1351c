/*
 * Declares four asynchronous writes on an application submission identified by Guid. The first two
 * take the acting employee and a timestamp and return a workflow write result. The last two return
 * a nullable detail DTO instead.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.Applications;

public interface IApplicationSubmissionRepository
{
    Task<ApplicationWorkflowWriteResult> ApplyProductTransferAsync(
        Guid id,
        int actorEmployeeId,
        ApplicationStatusMutation mutation,
        DateTime transferredAt,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The caller passes the workflow version it expects alongside the unlink time.
    /// </summary>
    Task<ApplicationWorkflowWriteResult> UnlinkProductApprovalAsync(
        Guid id,
        int actorEmployeeId,
        int expectedWorkflowVersion,
        DateTime unlinkedAt,
        CancellationToken cancellationToken = default);
    Task<ApplicationSubmissionDetailDto?> ApplyStatusPatchAsync(
        Guid id,
        ApplicationStatusMutation mutation,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The status to apply after unlinking is nullable, so callers may pass no status.
    /// </summary>
    Task<ApplicationSubmissionDetailDto?> UnlinkProcessedApprovalAsync(
        Guid id,
        CertAdmin.Domain.Utility.ApplicationStatus? statusAfterUnlink,
        CancellationToken cancellationToken = default);
}
