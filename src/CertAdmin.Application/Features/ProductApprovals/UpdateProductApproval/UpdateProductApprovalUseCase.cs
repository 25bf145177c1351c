/*
 * Updates one product approval inside a single unit-of-work transaction. The transaction loads the
 * approval, validates the request and its referenced records, and resolves the current employee.
 * It then settles the approval number, captures status and valid-to changes before mutating the
 * entity, checks that the number is free, and saves. Only after a successful commit does it
 * publish update events for propagated duplicates, enqueue re-indexing, publish an event for the
 * approval itself and reload its details. Any failure inside the transaction returns early, so no
 * event or indexing work is sent.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.ProductApprovals.Indexing;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.ProductApprovals.UpdateProductApproval;

public sealed record UpdateProductApprovalCommand(
    int Id,
    ProductApprovalUpdateDto ProductApproval);

public sealed class UpdateProductApprovalUseCase
{
    private IProductApprovalRepository _repository;
    private IProductApprovalDetailsQuery _detailsQuery;
    private ICurrentEmployeeResolver _currentEmployeeResolver;
    private IUnitOfWork _unitOfWork;
    private IProductApprovalIndexingQueue _indexingQueue;
    private IApprovalUpdateEventPublisher _approvalUpdateEventPublisher;

    public UpdateProductApprovalUseCase(
        IProductApprovalRepository repository,
        IProductApprovalDetailsQuery detailsQuery,
        ICurrentEmployeeResolver currentEmployeeResolver,
        IUnitOfWork unitOfWork,
        IProductApprovalIndexingQueue indexingQueue,
        IApprovalUpdateEventPublisher approvalUpdateEventPublisher)
    {
        _repository = repository;
        _detailsQuery = detailsQuery;
        _currentEmployeeResolver = currentEmployeeResolver;
        _unitOfWork = unitOfWork;
        _indexingQueue = indexingQueue;
        _approvalUpdateEventPublisher = approvalUpdateEventPublisher;
    }

    public async Task<Result<ProductApprovalDto>> ExecuteAsync(
        UpdateProductApprovalCommand command,
        CancellationToken cancellationToken)
    {
        // Cheap guard outside the transaction: a null command, a non-positive id or a missing
        // payload never opens a transaction.
        if (command is null || command.Id <= 0 || command.ProductApproval is null)
        {
            return Result.ValidationFailed<ProductApprovalDto>("Invalid request data.");
        }

        var request = command.ProductApproval;
        var mutationResult = await _unitOfWork.ExecuteInTransactionAsync(
            async transactionCancellationToken =>
            {
                // Loading inside the transaction lets every later check and the save share the
                // same transactional view.
                var productApproval = await _repository.GetByIdAsync(command.Id, transactionCancellationToken);
                if (productApproval is null)
                {
                    return Result.NotFound<ProductApprovalUpdateMutation>("Product approval not found.");
                }

                // The request shape is only checked after the approval is found, so an unknown id
                // reports NotFound even when the payload is also invalid.
                if (ProductApprovalCommandValidation.Validate(request) is Result.Failed validationFailure)
                {
                    return new Result<ProductApprovalUpdateMutation>.Failed(validationFailure.Failure);
                }

                // The reference query is built from the request and the approval's id, then
                // checked against the repository's current state inside the same transaction.
                var referenceQuery = ProductApprovalCommandValidation.CreateReferenceQuery(request, command.Id);
                var referenceState = await _repository.GetReferenceStateAsync(
                    referenceQuery,
                    transactionCancellationToken);
                if (ProductApprovalCommandValidation.Validate(referenceState, referenceQuery) is Result.Failed mismatchFailure)
                {
                    return new Result<ProductApprovalUpdateMutation>.Failed(mismatchFailure.Failure);
                }

                var currentEmployeeResolution = await _currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(transactionCancellationToken);
                if (currentEmployeeResolution is Result<CurrentEmployeeResolution>.Failed authenticationFailure)
                {
                    return new Result<ProductApprovalUpdateMutation>.Failed(authenticationFailure.Failure);
                }

                // The employee itself may be null; the save then receives a null employee id
                // rather than failing.
                var currentEmployee = currentEmployeeResolution.Value.Employee;

                // For database-allocated approval types, the stored number is kept and
                // request.Number is ignored. Otherwise the request's number is normalized, and a
                // result of length zero is rejected.
                var normalizedNumber = ProductApprovalNumberPolicy.IsDatabaseAllocated(productApproval.ApprovalTypeId)
                    ? productApproval.Number
                    : ProductApprovalNumberPolicy.Normalize(request.Number);
                if (normalizedNumber.Length == 0)
                {
                    return Result.ValidationFailed<ProductApprovalUpdateMutation>("Godkjenningsnummer må fylles ut.");
                }

                // Captured before ApplyUpdate because the mapping overwrites the entity's status
                // and revision flag, and the capture needs the old and requested values side by
                // side.
                var statusPropagation = ProductApprovalStatusPropagation.Capture(
                    productApproval.ApprovalStatusId,
                    productApproval.UnderRevision,
                    request.ApprovalStatusId,
                    request.UnderRevision);
                // Also taken before the mapping, while the entity still holds its previous
                // valid-to date.
                var validToExtension = productApproval.CaptureValidToExtension(
                    request.ValidToDate,
                    request.UnderRevision);

                ProductApprovalCommandMapping.ApplyUpdate(
                    productApproval,
                    request,
                    normalizedNumber,
                    statusPropagation);

                // Runs after ApplyUpdate so it checks the new number, and passes the approval's
                // own id along with it.
                await _repository.EnsureNumberIsAvailableAsync(
                    productApproval.ApprovalTypeId,
                    productApproval.Number,
                    command.Id,
                    transactionCancellationToken);

                // The save's result becomes the transaction's result and supplies the ids used for
                // events and indexing below.
                return await _repository.SaveAsync(
                    productApproval,
                    ProductApprovalCommandMapping.CreateRelations(request),
                    currentEmployee?.EmployeeId,
                    statusPropagation,
                    validToExtension,
                    transactionCancellationToken);
            },
            cancellationToken);

        // A failure from any step inside the transaction is rewrapped for the caller, and nothing
        // further is published.
        if (mutationResult is Result<ProductApprovalUpdateMutation>.Failed failedResult)
        {
            return new Result<ProductApprovalDto>.Failed(failedResult.Failure);
        }

        // Each duplicate approval reported by the save gets its own update event, one after
        // another, before the updated approval is handled.
        foreach (var duplicateApprovalId in mutationResult.Value.PropagatedDuplicateApprovalIds)
        {
            await _approvalUpdateEventPublisher.PublishApprovalUpdateEventAsync(
                duplicateApprovalId,
                cancellationToken);
        }

        await _indexingQueue.EnqueueAsync(
            new ProductApprovalIndexingWorkItem(
                mutationResult.Value.UpdatedApprovalId,
                "ProductApprovalUpdate"),
            cancellationToken);

        await _approvalUpdateEventPublisher.PublishApprovalUpdateEventAsync(
            mutationResult.Value.UpdatedApprovalId,
            cancellationToken);

        // The data is already committed at this point, so a missing reload throws instead of
        // returning a failure result.
        var savedApproval = await _detailsQuery.GetProductApprovalAsync(command.Id, cancellationToken);
        return savedApproval is null
            ? throw new InvalidOperationException($"Product approval {command.Id} committed but could not be reloaded.")
            : Result.Success(savedApproval);
    }
}
