/*
 * Applies status changes and processed-approval unlinks to application submissions after checking
 * each submission's current state. Both public methods load a state snapshot from the facts
 * interface and refuse submissions owned by an internal or person workflow, or archived ones. They
 * then branch. Product applications go through the repository's product-workflow writes, which
 * need an acting employee with an allowed role, the current UTC time and an expected workflow
 * version. Other applications use plain repository patches. Repository outcomes become typed
 * results, and successful status patches are logged, with a warning when the linked approval is
 * already referenced by another submission.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Logging;

namespace CertAdmin.Application.Features.Applications;

/// <summary>
/// Command-side service for <see cref="ApplicationSubmission"/> mutations: status
/// lifecycle and processed-approval link/unlink. Reads live in
/// <see cref="ApplicationSubmissionReadService"/>.
/// </summary>
public sealed partial class ApplicationSubmissionMutationService
{
    /// <summary>
    /// Read-only checks run before any write: the submission state snapshot, whether an approval
    /// exists, and which other submission already links an approval.
    /// </summary>
    private readonly IApplicationSubmissionMutationFacts _facts;
    private readonly IApplicationSubmissionRepository _repository;
    private readonly ICurrentEmployeeResolver _currentEmployeeResolver;
    /// <summary>
    /// Source of the UTC timestamp passed to the product-workflow repository writes.
    /// </summary>
    private readonly TimeProvider _timeProvider;
    private readonly ILogger<ApplicationSubmissionMutationService> _logger;

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public ApplicationSubmissionMutationService(
        IApplicationSubmissionMutationFacts facts,
        IApplicationSubmissionRepository repository,
        ICurrentEmployeeResolver currentEmployeeResolver,
        TimeProvider timeProvider,
        ILogger<ApplicationSubmissionMutationService> logger)
    {
        _facts = facts;
        _repository = repository;
        _currentEmployeeResolver = currentEmployeeResolver;
        _timeProvider = timeProvider;
        _logger = logger;
    }

    /// <summary>
    /// Patches only the submission status-lifecycle fields (status, rejection
    /// reason, transferred-approval note, processed approval link). Other
    /// submission fields are not touched and are not writable through this method.
    /// Logs a structured warning (without failing) when the resolved processed
    /// approval is already linked by another submission.
    /// </summary>
    public async Task<Result<ApplicationSubmissionDetailDto>> PatchStatusAsync(
        Guid id,
        ApplicationStatusPatchDto patch,
        CancellationToken cancellationToken = default)
    {
        // State is read once, and every guard below works from this snapshot. The repository write
        // that follows still reports its own not-found or conflict outcome.
        var state = await _facts.GetStateAsync(id, cancellationToken);
        if (state is null)
        {
            return Result.NotFound<ApplicationSubmissionDetailDto>($"ApplicationSubmission {id} not found");
        }

        // Workflow-owned submissions are refused as Conflict, not as validation errors. These
        // ownership checks run before the archive check, so an archived workflow submission still
        // reports Conflict.
        if (state.HasInternalWorkflow)
        {
            return Result.Conflict<ApplicationSubmissionDetailDto>(
                "Use the internal workflow workbench to change this application.");
        }

        if (state.HasPersonWorkflow)
        {
            return Result.Conflict<ApplicationSubmissionDetailDto>(
                "Bruk arbeidsflyten for personsøknader til å behandle denne søknaden.");
        }

        if (state.ArchivedAt is not null)
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                "Archived applications cannot change status.");
        }

        // Because InProgress and Rejected are refused here, a product patch can only target
        // Approved, or keep New when the submission is already New.
        var isProductApplication = ApplicationProcessingStagePolicy.IsProduct(state.ApprovalTypeId);
        if (isProductApplication && patch.Status is ApplicationStatus.InProgress or ApplicationStatus.Rejected)
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                "Product application review stages must be changed through the explicit workflow commands.");
        }

        // A product transfer is an Approved patch on a product application. It needs an expected
        // workflow version and is allowed only while the submission has no head of research and no
        // project leader assignments.
        var isProductTransfer = isProductApplication && patch.Status == ApplicationStatus.Approved;
        if (isProductTransfer && patch.ExpectedWorkflowVersion is null)
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                "ExpectedWorkflowVersion is required for product approval linking.");
        }
        if (isProductTransfer && (state.AssignedHeadOfResearchId is not null || state.HasProjectLeaderAssignments))
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                "Product approvals can be created or linked only while the application is in SIC review.");
        }

        // Example: New to Approved passes, Rejected to InProgress passes, and Rejected to Approved
        // or Approved to InProgress fail. Leaving Approved happens only through
        // UnlinkProcessedApprovalAsync.
        if (!IsValidTransition(state.Status, patch.Status))
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                $"Invalid status transition: {state.Status} → {patch.Status}");
        }

        // A null, empty or whitespace reason all count as missing.
        if (patch.Status == ApplicationStatus.Rejected && string.IsNullOrWhiteSpace(patch.RejectionReason))
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                "RejectionReason is required when rejecting.");
        }

        // An approval id is accepted only with an Approved target, so linking always happens
        // together with the transfer.
        if (patch.ProcessedApprovalId is not null && patch.Status != ApplicationStatus.Approved)
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                "ProcessedApprovalId can only be set when transferring to CertAdmin.");
        }

        // Submission number of another submission that already links the same approval. It does
        // not block the write; it is copied onto the returned DTO and logged as a warning.
        string? conflictWith = null;
        if (patch.ProcessedApprovalId is { } approvalId)
        {
            // A missing approval is a validation failure, and it is checked before the conflict
            // lookup, so the lookup only runs for existing approvals.
            if (!await _facts.ApprovalExistsAsync(approvalId, cancellationToken))
            {
                return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                    $"Approval {approvalId} not found.");
            }

            conflictWith = await _facts.FindProcessedApprovalConflictAsync(id, approvalId, cancellationToken);
        }

        // The rejection reason is passed only for Rejected and dropped otherwise. The third
        // argument is true when the note is non-blank. The fifth is true when an approval id is
        // supplied or the target is not Approved. Example: Rejected with no id gives true with a
        // null id, while Approved with no id gives false.
        var mutation = new ApplicationStatusMutation(
            patch.Status,
            patch.Status == ApplicationStatus.Rejected ? patch.RejectionReason : null,
            !string.IsNullOrWhiteSpace(patch.TransferredApprovalNote),
            patch.TransferredApprovalNote,
            patch.ProcessedApprovalId is not null || patch.Status != ApplicationStatus.Approved,
            patch.ProcessedApprovalId,
            patch.ExpectedWorkflowVersion);
        if (isProductTransfer)
        {
            // A failed employee resolution or a missing role ends the request with that failure
            // before any product write.
            var actor = await ResolveProductWorkflowActorAsync(cancellationToken);
            if (actor is Result<CurrentEmployeeContext>.Failed failedActor)
            {
                return new Result<ApplicationSubmissionDetailDto>.Failed(failedActor.Failure);
            }

            // Any repository outcome other than success or not-found is mapped by ToResult to a
            // Conflict.
            var productResult = ToResult(await _repository.ApplyProductTransferAsync(
                id,
                actor.Value!.EmployeeId,
                mutation,
                _timeProvider.GetUtcNow().UtcDateTime,
                cancellationToken));
            if (productResult is Result<ApplicationSubmissionDetailDto>.Succeeded productSucceeded)
            {
                // The write has already succeeded at this point; the conflict is only reported on
                // the DTO and logged.
                productSucceeded.Value.ProcessedApprovalConflict = conflictWith;
                LogApplicationSubmissionStatusChanged(_logger, productSucceeded.Value.SubmissionNumber, productSucceeded.Value.Status, productSucceeded.Value.ProcessedApprovalId);
                if (conflictWith is not null)
                {
                    LogApplicationSubmissionLinkedToApprovalAlreadyReferencedBySubmission(
                        _logger,
                        productSucceeded.Value.SubmissionNumber,
                        productSucceeded.Value.ProcessedApprovalId,
                        conflictWith);
                }
            }

            return productResult;
        }

        ApplicationSubmissionDetailDto? updated;
        try
        {
            // The repository signals a person-workflow clash by throwing
            // ApplicationWorkflowException. It is mapped to the same Conflict as the earlier
            // HasPersonWorkflow check.
            updated = await _repository.ApplyStatusPatchAsync(id, mutation, cancellationToken);
        }
        catch (ApplicationWorkflowException)
        {
            return Result.Conflict<ApplicationSubmissionDetailDto>(
                "Bruk arbeidsflyten for personsøknader til å behandle denne søknaden.");
        }

        // Null here means the submission was gone at write time, even though the state read found
        // it.
        if (updated is null)
        {
            return Result.NotFound<ApplicationSubmissionDetailDto>($"ApplicationSubmission {id} not found");
        }

        updated.ProcessedApprovalConflict = conflictWith;
        LogApplicationSubmissionStatusChanged(_logger, updated.SubmissionNumber, updated.Status, updated.ProcessedApprovalId);
        if (updated.ProcessedApprovalConflict is not null)
        {
            LogApplicationSubmissionLinkedToApprovalAlreadyReferencedBySubmission(
                _logger,
                updated.SubmissionNumber,
                updated.ProcessedApprovalId,
                updated.ProcessedApprovalConflict);
        }

        return Result.Success(updated);
    }

    /// <summary>
    /// Unlinks the processed approval and, when the submission was Approved,
    /// reverts the status back to InProgress. Product applications are unlinked
    /// through the product workflow and require the expected workflow version.
    /// </summary>
    public async Task<Result<ApplicationSubmissionDetailDto>> UnlinkProcessedApprovalAsync(
        Guid id,
        int? expectedWorkflowVersion = null,
        CancellationToken cancellationToken = default)
    {
        // Same guard sequence as PatchStatusAsync: not found, workflow ownership, then archived.
        var state = await _facts.GetStateAsync(id, cancellationToken);
        if (state is null)
        {
            return Result.NotFound<ApplicationSubmissionDetailDto>("The requested resource was not found.");
        }

        if (state.HasInternalWorkflow)
        {
            return Result.Conflict<ApplicationSubmissionDetailDto>(
                "Use the internal workflow workbench to change this application.");
        }

        if (state.HasPersonWorkflow)
        {
            return Result.Conflict<ApplicationSubmissionDetailDto>(
                "Bruk arbeidsflyten for personsøknader til å behandle denne søknaden.");
        }

        if (state.ArchivedAt is not null)
        {
            return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                "Archived applications cannot be unlinked.");
        }

        // A product unlink needs a version and an Approved status. It runs through the product
        // workflow with the acting employee and the current time, and its status handling is left
        // to that repository call.
        if (ApplicationProcessingStagePolicy.IsProduct(state.ApprovalTypeId))
        {
            if (expectedWorkflowVersion is null)
            {
                return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                    "ExpectedWorkflowVersion is required for product approval unlinking.");
            }
            if (state.Status != ApplicationStatus.Approved)
            {
                return Result.ValidationFailed<ApplicationSubmissionDetailDto>(
                    "Product approvals can be unlinked only after transfer to CertAdmin.");
            }

            var actor = await ResolveProductWorkflowActorAsync(cancellationToken);
            if (actor is Result<CurrentEmployeeContext>.Failed failedActor)
            {
                return new Result<ApplicationSubmissionDetailDto>.Failed(failedActor.Failure);
            }

            return ToResult(await _repository.UnlinkProductApprovalAsync(
                id,
                actor.Value!.EmployeeId,
                expectedWorkflowVersion.Value,
                _timeProvider.GetUtcNow().UtcDateTime,
                cancellationToken));
        }

        // Approved reverts to InProgress. Any other status passes null to the repository. Example:
        // an Approved submission becomes InProgress, while a New one is unlinked without a revert
        // status.
        ApplicationStatus? revertTo = state.Status == ApplicationStatus.Approved
            ? ApplicationStatus.InProgress
            : null;

        ApplicationSubmissionDetailDto? updated;
        try
        {
            updated = await _repository.UnlinkProcessedApprovalAsync(id, revertTo, cancellationToken);
        }
        catch (ApplicationWorkflowException)
        {
            return Result.Conflict<ApplicationSubmissionDetailDto>(
                "Bruk arbeidsflyten for personsøknader til å behandle denne søknaden.");
        }
        if (updated is null)
        {
            return Result.NotFound<ApplicationSubmissionDetailDto>("The requested resource was not found.");
        }

        return Result.Success(updated);
    }

    /// <summary>
    /// Convenience overload for callers that want to unlink without supplying an
    /// expected workflow version.
    /// </summary>
    public Task<Result<ApplicationSubmissionDetailDto>> UnlinkProcessedApprovalAsync(
        Guid id,
        CancellationToken cancellationToken) =>
        UnlinkProcessedApprovalAsync(id, expectedWorkflowVersion: null, cancellationToken);

    /// <summary>
    /// Same-status patches are always valid, so a patch can change the note or link without moving
    /// status. Approved has no outgoing transition in this table.
    /// </summary>
    private static bool IsValidTransition(ApplicationStatus from, ApplicationStatus to) =>
        (from, to) switch
        {
            _ when from == to => true,
            (ApplicationStatus.New, ApplicationStatus.InProgress) => true,
            (ApplicationStatus.New, ApplicationStatus.Approved) => true,
            (ApplicationStatus.New, ApplicationStatus.Rejected) => true,
            (ApplicationStatus.InProgress, ApplicationStatus.Approved) => true,
            (ApplicationStatus.InProgress, ApplicationStatus.Rejected) => true,
            (ApplicationStatus.Rejected, ApplicationStatus.InProgress) => true,
            _ => false,
        };

    /// <summary>
    /// Succeeded returns the detail, which is dereferenced as non-null. NotFound maps to NotFound,
    /// and every other status becomes a Conflict asking the caller to refresh.
    /// </summary>
    private static Result<ApplicationSubmissionDetailDto> ToResult(ApplicationWorkflowWriteResult write)
    {
        return write.Status switch
        {
            ApplicationWorkflowWriteStatus.Succeeded => Result.Success(write.Detail!),
            ApplicationWorkflowWriteStatus.NotFound =>
                Result.NotFound<ApplicationSubmissionDetailDto>("The requested resource was not found."),
            _ =>
                Result.Conflict<ApplicationSubmissionDetailDto>(
                    "The application workflow changed before this action was completed. Refresh and try again."),
        };
    }

    /// <summary>
    /// Role names are compared case-insensitively, and either Administrator or SIC-medarbeider is
    /// enough. A successful resolution with no employee is returned as Forbidden rather than as a
    /// failure.
    /// </summary>
    private async Task<Result<CurrentEmployeeContext>> ResolveProductWorkflowActorAsync(CancellationToken cancellationToken)
    {
        var resolution = await _currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolution is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<CurrentEmployeeContext>.Failed(failed.Failure);
        }
        var actor = resolution.Value!.Employee;
        return actor is null || !actor.Roles.Any(role =>
            string.Equals(role, "Administrator", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(role, "SIC-medarbeider", StringComparison.OrdinalIgnoreCase))
            ? Result.Forbidden<CurrentEmployeeContext>(
                "Only Administrator and SIC-medarbeider can link or unlink product approvals.")
            : Result.Success(actor);
    }

    /// <summary>
    /// The LoggerMessage attribute has the logging source generator implement these partial
    /// methods, which is why the class is declared partial.
    /// </summary>
    [LoggerMessage(EventId = 1011, Level = LogLevel.Information, Message = "ApplicationSubmission {SubmissionNumber} status changed to {Status} (ProcessedApprovalId: {ProcessedApprovalId})")]
    private static partial void LogApplicationSubmissionStatusChanged(ILogger logger, string submissionNumber, ApplicationStatus status, int? processedApprovalId);

    /// <summary>
    /// Warning raised only after a successful write, when the approval was already linked by
    /// another submission.
    /// </summary>
    [LoggerMessage(EventId = 1012, Level = LogLevel.Warning, Message = "ApplicationSubmission {SubmissionNumber} linked to approval {ProcessedApprovalId} already referenced by submission {ConflictSubmissionNumber}")]
    private static partial void LogApplicationSubmissionLinkedToApprovalAlreadyReferencedBySubmission(ILogger logger, string submissionNumber, int? processedApprovalId, string conflictSubmissionNumber);
}
