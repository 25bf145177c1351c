/*
 * Declares the persistence side of application review. It reads workflow state, checks referenced
 * product groups and eligible leaders, and runs state transitions that return an
 * ApplicationWorkflowWriteResult. Each transition takes the application id, the acting employee
 * id, a request dto and a timestamp, so the caller supplies the time instead of the store.
 */
namespace CertAdmin.Application.Features.Applications;

public interface IApplicationReviewWorkflowRepository
{
    Task<ApplicationReviewWorkflowState?> GetStateAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a read-only list of ints for a read-only collection of ids, so a caller can compare
    /// the two to find ids that are missing from the result.
    /// </summary>
    Task<IReadOnlyList<int>> FindExistingProductGroupIdsAsync(
        IReadOnlyCollection<int> ids,
        CancellationToken cancellationToken = default);

    Task<EligibleApplicationResearchLeader?> GetEligibleResearchLeaderAsync(
        int employeeId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other Execute methods, this one takes no actor id and no timestamp, only the
    /// application id and a patch dto.
    /// </summary>
    Task<ApplicationWorkflowWriteResult> ExecuteUpdateReviewMetadataAsync(
        Guid id,
        ApplicationReviewMetadataPatchDto patch,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a list for one head-of-research id, so an empty list is a possible result and needs
    /// handling.
    /// </summary>
    Task<IReadOnlyList<EligibleApplicationProjectLeader>> GetEligibleProjectLeadersAsync(
        int headOfResearchId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The two forwarding transitions take different request dto types, so a change to one request
    /// shape does not affect the other.
    /// </summary>
    Task<ApplicationWorkflowWriteResult> ExecuteForwardToHeadOfResearchAsync(
        Guid id,
        int actorEmployeeId,
        ApplicationForwardRequestDto request,
        DateTime assignedAt,
        CancellationToken cancellationToken = default);

    Task<ApplicationWorkflowWriteResult> ExecuteForwardToProjectLeadersAsync(
        Guid id,
        int actorEmployeeId,
        ApplicationForwardToProjectLeadersRequestDto request,
        DateTime assignedAt,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Both return transitions take the same ApplicationReturnRequestDto; they differ only in the
    /// method called.
    /// </summary>
    Task<ApplicationWorkflowWriteResult> ExecuteReturnToSicAsync(
        Guid id,
        int actorEmployeeId,
        ApplicationReturnRequestDto request,
        DateTime returnedAt,
        CancellationToken cancellationToken = default);

    Task<ApplicationWorkflowWriteResult> ExecuteReturnToHeadOfResearchAsync(
        Guid id,
        int actorEmployeeId,
        ApplicationReturnRequestDto request,
        DateTime returnedAt,
        CancellationToken cancellationToken = default);

    Task<ApplicationWorkflowWriteResult> ExecuteRejectAsync(
        Guid id,
        int actorEmployeeId,
        ApplicationRejectRequestDto request,
        DateTime rejectedAt,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a plain Task rather than a write result, so its callers receive no NotFound or
    /// Conflict status from it.
    /// </summary>
    Task MarkForwardingSucceededAsync(
        Guid id,
        DateTime forwardedAt,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Archive and restore take the same ApplicationWorkflowVersionRequestDto, so one request shape
    /// serves both transitions.
    /// </summary>
    Task<ApplicationWorkflowWriteResult> ExecuteArchiveAsync(
        Guid id,
        int actorEmployeeId,
        ApplicationWorkflowVersionRequestDto request,
        DateTime archivedAt,
        CancellationToken cancellationToken = default);

    Task<ApplicationWorkflowWriteResult> ExecuteRestoreAsync(
        Guid id,
        int actorEmployeeId,
        ApplicationWorkflowVersionRequestDto request,
        DateTime restoredAt,
        CancellationToken cancellationToken = default);
}
