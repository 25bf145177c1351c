/*
 * Lets a caseworker approve, reject or reopen an access request. Each public method first runs
 * ResolveCaseworkerAsync, which admits only employees holding the Administrator or SIC-medarbeider
 * role (case-insensitive), and passes its failure through unchanged. Approve records the decision
 * inside a unit-of-work transaction and, once that call returns, sends the granted mail and queues
 * user provisioning. Reject calls the repository directly and mails only on a real transition.
 * Notifications depend on the repository reporting that this call made the change.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.AccessRequests;

public sealed class AccessRequestReviewService
{
    private IAccessRequestRepository repository;
    private IUnitOfWork unitOfWork;
    private IUserProvisioningService userProvisioningService;
    private AccessRequestNotificationEmailSender notificationSender;
    private ICurrentEmployeeResolver currentEmployeeResolver;
    private TimeProvider timeProvider;
    /// <summary>
    /// Longer notes are refused before anything is written. A null note passes, because
    /// decisionNote?.Length is null and the comparison is then false.
    /// </summary>
    private const int MaxDecisionNoteLength = 2000;

    public AccessRequestReviewService(
            IAccessRequestRepository repository,
            IUnitOfWork unitOfWork,
            IUserProvisioningService userProvisioningService,
            AccessRequestNotificationEmailSender notificationSender,
            ICurrentEmployeeResolver currentEmployeeResolver,
            TimeProvider timeProvider)
    {
        this.repository = repository;
        this.unitOfWork = unitOfWork;
        this.userProvisioningService = userProvisioningService;
        this.notificationSender = notificationSender;
        this.currentEmployeeResolver = currentEmployeeResolver;
        this.timeProvider = timeProvider;
    }

    public async Task<Result<AccessRequestDto>> ApproveAsync(Guid id, string? decisionNote = null, CancellationToken cancellationToken = default)
    {
        var caseworker = await ResolveCaseworkerAsync(cancellationToken);
        if (caseworker is Result<CurrentEmployeeContext>.Failed failedResolution)
        {
            return new Result<AccessRequestDto>.Failed(failedResolution.Failure);
        }

        if (decisionNote?.Length > MaxDecisionNoteLength)
        {
            return Result.ValidationFailed<AccessRequestDto>(
                $"DecisionNote must not exceed {MaxDecisionNoteLength} characters.");
        }

        var decidedAt = timeProvider.GetUtcNow().UtcDateTime;
        // These locals are written inside the transaction delegate and read after it returns. They
        // carry the inputs for mail and provisioning out of the transaction, so both side effects
        // happen outside it.
        string? provisioningEmail = null;
        var wasDecidedByThisCall = false;
        var result = await unitOfWork.ExecuteInTransactionAsync<Result<AccessRequestDto>>(
            async transactionCancellationToken =>
            {
                var decision = await repository.ApproveAsync(
                    id,
                    caseworker.Value.EmployeeId,
                    decidedAt,
                    decisionNote,
                    transactionCancellationToken);

                // A null decision ends the transaction delegate with NotFound, leaving both locals
                // unset.
                if (decision == null)
                {
                    return Result.NotFound<AccessRequestDto>();
                }

                provisioningEmail = decision.UserProvisioningEmail;
                wasDecidedByThisCall = decision.WasDecidedByThisCall;

                return Result.Success(decision.Request);
            },
            cancellationToken);

        if (result is Result<AccessRequestDto>.Succeeded approved)
        {
            // Mail goes out only if this call changed the state and the resulting kind is Granted.
            // When WasDecidedByThisCall is false the result is still Success, but nothing is sent.
            if (wasDecidedByThisCall
                && approved.Value.Kind == AccessRequestKind.Granted)
            {
                await notificationSender.SendGrantedAsync(approved.Value, cancellationToken);
            }

            // Provisioning is queued whenever the repository supplied an email, regardless of
            // wasDecidedByThisCall, and it runs after the granted mail.
            if (provisioningEmail != null)
            {
                await userProvisioningService.QueueCreateUserAsync(provisioningEmail, true, false, cancellationToken);
            }
        }

        return result;
    }

    public async Task<Result<AccessRequestDto>> RejectAsync(Guid id, string? decisionNote, CancellationToken cancellationToken = default)
    {
        var caseworker = await ResolveCaseworkerAsync(cancellationToken);
        if (caseworker is Result<CurrentEmployeeContext>.Failed failedResolution)
        {
            return new Result<AccessRequestDto>.Failed(failedResolution.Failure);
        }

        if (decisionNote?.Length > MaxDecisionNoteLength)
        {
            return Result.ValidationFailed<AccessRequestDto>(
                $"DecisionNote must not exceed {MaxDecisionNoteLength} characters.");
        }

        // Unlike ApproveAsync, rejection is not wrapped in ExecuteInTransactionAsync, so this
        // single repository call carries the change.
        var rejection = await repository.RejectAsync(
            id,
            caseworker.Value.EmployeeId,
            timeProvider.GetUtcNow().UtcDateTime,
            decisionNote,
            cancellationToken);

        if (rejection == null)
        {
            return Result.NotFound<AccessRequestDto>();
        }

        // Only an actual state transition triggers the rejection mail. Otherwise the request is
        // returned as Success without mailing.
        if (rejection.Transitioned)
        {
            await notificationSender.SendRejectedAsync(rejection.Request, cancellationToken);
        }

        return Result.Success(rejection.Request);
    }

    public async Task<Result<AccessRequestDto>> ReopenAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Reopen checks only the caseworker's role and returns the repository's Result as is, with
        // no note or notification.
        if (await ResolveCaseworkerAsync(cancellationToken) is Result<CurrentEmployeeContext>.Failed failedResolution)
        {
            return new Result<AccessRequestDto>.Failed(failedResolution.Failure);
        }

        return await repository.ReopenAsync(id, cancellationToken);
    }

    private async Task<Result<CurrentEmployeeContext>> ResolveCaseworkerAsync(CancellationToken cancellationToken)
    {
        var resolutionResult = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);

        if (resolutionResult is Result<CurrentEmployeeResolution>.Failed failedResolution)
        {
            return new Result<CurrentEmployeeContext>.Failed(failedResolution.Failure);
        }

        var context = resolutionResult.Value.Employee;

        // A resolution that succeeds without an employee is treated like a missing role and
        // answered with Forbidden, not NotFound.
        if (context == null || !context.Roles.Any(r => string.Equals(r, "Administrator", StringComparison.OrdinalIgnoreCase) ||
                          string.Equals(r, "SIC-medarbeider", StringComparison.OrdinalIgnoreCase)))
        {
            return Result.Forbidden<CurrentEmployeeContext>(
                "Only Administrator and SIC-medarbeider can decide access requests.");
        }

        return Result.Success(context);
    }
}
