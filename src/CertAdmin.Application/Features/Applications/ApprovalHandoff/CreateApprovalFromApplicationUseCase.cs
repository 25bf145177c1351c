/*
 * Turns an application into a product approval case on behalf of the current employee. It
 * validates the command, resolves the employee and checks for the required role, then hands off to
 * the gate with the approval-creation step passed as a delegate. On success, it queues the new
 * approval for indexing. Each failure comes back as a result instead of an exception.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ProductApprovals.CreateProductApproval;
using CertAdmin.Application.Features.ProductApprovals.Indexing;

namespace CertAdmin.Application.Features.Applications.ApprovalHandoff;

public sealed class CreateApprovalFromApplicationUseCase
{
	private readonly IApplicationApprovalHandoffGate _handoffGate;
	private readonly CreateProductApprovalUseCase _createProductApproval;
	private readonly ICurrentEmployeeResolver _currentEmployeeResolver;
	private readonly IProductApprovalIndexingQueue _indexingQueue;

	public CreateApprovalFromApplicationUseCase(
		IApplicationApprovalHandoffGate handoffGate,
		CreateProductApprovalUseCase createProductApproval,
		ICurrentEmployeeResolver currentEmployeeResolver,
		IProductApprovalIndexingQueue indexingQueue)
	{
		_handoffGate = handoffGate;
		_createProductApproval = createProductApproval;
		_currentEmployeeResolver = currentEmployeeResolver;
		_indexingQueue = indexingQueue;
	}

	public async Task<Result<ApplicationApprovalHandoffResult>> ExecuteAsync(
		CreateApprovalFromApplicationCommand command,
		CancellationToken cancellationToken = default)
	{
		if (command is null)
		{
			return Result.ValidationFailed<ApplicationApprovalHandoffResult>("Request body is required.");
		}

		// OperationId counts as missing when it is blank or whitespace only, and it must not
		// exceed 200 characters.
		if (command.ProductApproval is null || string.IsNullOrWhiteSpace(command.OperationId) || command.OperationId.Length > 200)
		{
			return Result.ValidationFailed<ApplicationApprovalHandoffResult>(
				"An approval form and operation ID are required.");
		}

		var resolution = await _currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
		// The resolver's failure is re-wrapped under the handoff result type, so the caller
		// receives the same failure.
		if (resolution is Result<CurrentEmployeeResolution>.Failed failedResolution)
		{
			return new Result<ApplicationApprovalHandoffResult>.Failed(failedResolution.Failure);
		}

		var employee = resolution.Value.Employee;
		// The role name is matched ignoring case. A missing employee is treated as forbidden, not
		// as an error.
		if (employee is null || !employee.Roles.Any(role => string.Equals(role, "SIC-medarbeider", StringComparison.OrdinalIgnoreCase)))
		{
			return Result.Forbidden<ApplicationApprovalHandoffResult>(
				"Only SIC-medarbeider can create approval cases from applications.");
		}

		// The gate chooses between creating and linking. Creation is only passed in as a delegate,
		// so the gate decides whether it runs and with which token.
		var result = await _handoffGate.ExecuteCreateOrLinkAsync(
			command,
			employee.EmployeeId,
			token => _createProductApproval.CreateWithinTransactionAsync(command.ProductApproval, token),
			cancellationToken);

		// Indexing is queued only for a successful result. Any other result is returned unchanged
		// and nothing is enqueued.
		if (result is Result<ApplicationApprovalHandoffResult>.Succeeded success)
		{
			await _indexingQueue.EnqueueAsync(
				new ProductApprovalIndexingWorkItem(success.Value.ProductApprovalId, "ApplicationApprovalHandoff"),
				cancellationToken);
		}

		return result;
	}
}
