/*
 * Runs employee create, update and delete, then clears authentication cache entries for the
 * affected email addresses and writes a debug log entry. Create and update first ask the role
 * assignment policy whether the caller may grant the requested roles. A cancellation from that
 * check comes back as a failed result, and any other denial is thrown as
 * UnauthorizedAccessException. Create and delete run their repository work through the unit of
 * work's ExecuteInTransactionAsync, while update calls the repository directly. Every failure
 * returns early, so cache invalidation and logging happen only after a mutation has returned
 * success.
 */
using Microsoft.Extensions.Logging;
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;

namespace CertAdmin.Application.Features.Employees;

public sealed partial class EmployeeProfileMutationService(
    IEmployeeRepository repository,
    EmployeeRoleAssignmentPolicy roleAssignmentPolicy,
    IUserAuthCacheInvalidationService authCacheInvalidationService,
    IUnitOfWork unitOfWork,
    ILogger<EmployeeProfileMutationService> logger
)
{
    private readonly IEmployeeRepository _repository = repository;
    private readonly EmployeeRoleAssignmentPolicy _roleAssignmentPolicy = roleAssignmentPolicy;
    private readonly IUserAuthCacheInvalidationService _authCacheInvalidationService = authCacheInvalidationService;
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ILogger<EmployeeProfileMutationService> _logger = logger;

    public async Task<Result<EmployeeDetailsDto>> CreateEmployeeAsync(
        EmployeeCreateUpdateDto employee,
        CancellationToken cancellationToken = default)
    {
        // Authorization is checked before any repository call, so a denied caller reaches no data
        // change.
        var roleValidationResult = await _roleAssignmentPolicy.ValidateCanAssignRolesResultAsync(
            employee.EmployeeRoles,
            cancellationToken);
        if (roleValidationResult is Result.Failed authorizationFailed)
        {
            return MapRoleAssignmentFailure<EmployeeDetailsDto>(authorizationFailed.Failure);
        }

        // The repository create runs inside the transaction callback and uses the token the unit
        // of work hands in.
        var mutationResult = await _unitOfWork.ExecuteInTransactionAsync(
            transactionCancellationToken => _repository.CreateEmployeeAsync(employee, transactionCancellationToken),
            cancellationToken);
        // A repository failure is re-wrapped as a failed result of the details type, carrying the
        // same failure object.
        if (mutationResult is Result<EmployeeProfileMutation<EmployeeDetailsDto>>.Failed createFailed)
        {
            return new Result<EmployeeDetailsDto>.Failed(createFailed.Failure);
        }

        var mutation = mutationResult.Value;
        var createdEmployee = mutation.Value;

        // Only the new address is passed on create; it is null when the stored email was blank.
        await EmployeeAuthCacheInvalidation.InvalidateCurrentEmailAsync(
            _authCacheInvalidationService,
            mutation.CurrentEmail,
            "employee-create-current-email",
            cancellationToken);
        LogInvalidatedAuthCacheAfterCreatingEmployee(_logger, createdEmployee.Id);

        return Result.Success(createdEmployee);
    }

    public async Task<Result<EmployeeDetailsDto>> UpdateEmployeeAsync(
        int id,
        EmployeeCreateUpdateDto employee,
        CancellationToken cancellationToken = default)
    {
        var roleValidationResult = await _roleAssignmentPolicy.ValidateCanAssignRolesResultAsync(
            employee.EmployeeRoles,
            cancellationToken);
        if (roleValidationResult is Result.Failed authorizationFailed)
        {
            return MapRoleAssignmentFailure<EmployeeDetailsDto>(authorizationFailed.Failure);
        }

        // Unlike create and delete, this repository call is not wrapped in
        // ExecuteInTransactionAsync.
        var mutationResult = await _repository.UpdateEmployeeAsync(
            id,
            employee,
            cancellationToken);
        if (mutationResult is Result<EmployeeProfileMutation<EmployeeDetailsDto>>.Failed updateFailed)
        {
            return new Result<EmployeeDetailsDto>.Failed(updateFailed.Failure);
        }

        var mutation = mutationResult.Value;
        var updatedEmployee = mutation.Value;

        // Both the old and the new address are passed, so a changed email yields two invalidation
        // targets, each with its own label string.
        await EmployeeAuthCacheInvalidation.InvalidateChangedEmailsAsync(
            _authCacheInvalidationService,
            mutation.PreviousEmail,
            mutation.CurrentEmail,
            "employee-update-previous-email",
            "employee-update-current-email",
            cancellationToken);
        LogInvalidatedAuthCacheAfterUpdatingEmployee(_logger, updatedEmployee.Id);

        return Result.Success(updatedEmployee);
    }

    public async Task<Result> DeleteEmployeeAsync(int id, CancellationToken cancellationToken = default)
    {
        // The deletion-policy check and the delete run inside the same transaction callback.
        var deleteResult = await _unitOfWork.ExecuteInTransactionAsync(transactionCancellationToken =>
            DeleteEmployeeInTransactionAsync(id, transactionCancellationToken),
            cancellationToken);
        if (deleteResult is Result<EmployeeProfileMutation<int>>.Failed deleteFailed)
        {
            return new Result.Failed(deleteFailed.Failure);
        }

        var mutation = deleteResult.Value;

        await EmployeeAuthCacheInvalidation.InvalidateCurrentEmailAsync(
            _authCacheInvalidationService,
            mutation.CurrentEmail,
            "employee-delete-current-email",
            cancellationToken);
        // mutation.Value here is the employee id taken from the deletion facts, not the id
        // argument.
        LogInvalidatedAuthCacheAfterDeletingEmployee(_logger, mutation.Value);

        return Result.Success();
    }

    /// <summary>
    /// Reads the deletion facts and lets EmployeeDeletionPolicy block the delete with its own
    /// failure. It then deletes, and a false return from TryDeleteEmployeeAsync becomes a not-found
    /// result.
    /// </summary>
    private async Task<Result<EmployeeProfileMutation<int>>> DeleteEmployeeInTransactionAsync(
        int id,
        CancellationToken cancellationToken)
    {
        var facts = await _repository.GetEmployeeDeletionFactsAsync(id, cancellationToken);
        var decision = EmployeeDeletionPolicy.Evaluate(facts);
        if (decision is Result<EmployeeDeletionFacts>.Failed blocked)
        {
            return new Result<EmployeeProfileMutation<int>>.Failed(blocked.Failure);
        }

        var deleted = await _repository.TryDeleteEmployeeAsync(id, cancellationToken);

        return !deleted
            ? Result.NotFound<EmployeeProfileMutation<int>>("Fant ikke ansatt")
            : Result.Success(new EmployeeProfileMutation<int>(
                decision.Value.EmployeeId,
                currentEmail: decision.Value.Email));
    }

    /// <summary>
    /// Only a client-cancel failure is returned as a result. Every other failure, including
    /// forbidden and a failed current-employee lookup, is thrown with its Detail as the message.
    /// </summary>
    private static Result<T> MapRoleAssignmentFailure<T>(ResultFailure failure)
    {
        if (failure is ResultFailure.ClientCanceledFailure)
        {
            return new Result<T>.Failed(failure);
        }

        throw new UnauthorizedAccessException(failure.Detail);
    }

    /// <summary>
    /// Source-generated debug messages, with one event id per operation: 1013 create, 1014 update,
    /// 1015 delete.
    /// </summary>
    [LoggerMessage(
        EventId = 1013,
        Level = LogLevel.Debug,
        Message = "Invalidated auth cache after creating employee {EmployeeId}")]
    private static partial void LogInvalidatedAuthCacheAfterCreatingEmployee(ILogger logger, int employeeId);

    [LoggerMessage(
        EventId = 1014,
        Level = LogLevel.Debug,
        Message = "Invalidated auth cache after updating employee {EmployeeId}")]
    private static partial void LogInvalidatedAuthCacheAfterUpdatingEmployee(ILogger logger, int employeeId);

    [LoggerMessage(
        EventId = 1015,
        Level = LogLevel.Debug,
        Message = "Invalidated auth cache after deleting employee {EmployeeId}")]
    private static partial void LogInvalidatedAuthCacheAfterDeletingEmployee(ILogger logger, int employeeId);
}
