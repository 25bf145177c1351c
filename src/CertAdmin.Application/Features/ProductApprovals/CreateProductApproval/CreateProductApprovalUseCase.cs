/*
 * Creates a product approval in two layers. ExecuteAsync runs CreateWithinTransactionAsync inside
 * a unit-of-work transaction. Only after that returns an id does it queue re-indexing, publish an
 * update event and reload the saved approval for the response. CreateWithinTransactionAsync is
 * public for callers that already hold a transaction. It checks the approval type, the request's
 * fields and its references before taking a number, so a failing request reaches neither the
 * number allocator nor the repository add.
 */
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.ProductApprovals.Indexing;

namespace CertAdmin.Application.Features.ProductApprovals.CreateProductApproval;

/// <summary>
/// Creates a product approval: checks the type, the request and its references, takes the number
/// (allocated by the database or typed in and checked free) and adds the approval with its relations.
/// </summary>
public sealed class CreateProductApprovalUseCase(
    IProductApprovalRepository repository,
    IApprovalNumberAllocator numberAllocator,
    IProductApprovalDetailsQuery detailsQuery,
    IUnitOfWork unitOfWork,
    IProductApprovalIndexingQueue indexingQueue,
    IApprovalUpdateEventPublisher approvalUpdateEventPublisher)
{
    public async Task<Result<ProductApprovalCreateMutationResult>> ExecuteAsync(
        ProductApprovalCreateDto request,
        CancellationToken cancellationToken)
    {
        // A null request fails validation before any transaction is opened.
        if (request is null)
        {
            return Result.ValidationFailed<ProductApprovalCreateMutationResult>("Invalid request data.");
        }

        var created = await unitOfWork.ExecuteInTransactionAsync(
            transactionCancellationToken => CreateWithinTransactionAsync(request, transactionCancellationToken),
            cancellationToken);
        // A failure from inside the transaction returns here, so nothing is queued or published
        // for it.
        if (created is Result<int>.Failed failed)
        {
            return new Result<ProductApprovalCreateMutationResult>.Failed(failed.Failure);
        }

        var approvalId = created.Value;
        await indexingQueue.EnqueueAsync(
            new ProductApprovalIndexingWorkItem(approvalId, ProductApprovalIndexingSources.ProductApprovalCreate),
            cancellationToken);
        await approvalUpdateEventPublisher.PublishApprovalUpdateEventAsync(approvalId, cancellationToken);

        // The reload follows the commit. A missing approval at this point throws rather than
        // returning a failed Result.
        var savedApproval = await detailsQuery.GetProductApprovalAsync(approvalId, cancellationToken)
            ?? throw new InvalidOperationException($"Product approval {approvalId} committed but could not be reloaded.");
        return Result.Success(new ProductApprovalCreateMutationResult(savedApproval, approvalId));
    }

    /// <summary>
    /// The create steps inside a transaction that the caller owns; gives the new approval's id.
    /// </summary>
    public async Task<Result<int>> CreateWithinTransactionAsync(
        ProductApprovalCreateDto request,
        CancellationToken cancellationToken)
    {
        // Unsupported types are rejected before field validation, so their other errors are not
        // reported.
        if (!ProductApprovalNumberPolicy.IsSupportedProductApprovalType(request.ApprovalTypeId))
        {
            return Result.ValidationFailed<int>($"Godkjenningstypen {request.ApprovalTypeId} kan ikke opprettes her.");
        }

        if (ProductApprovalCommandValidation.Validate(request) is Result.Failed validationFailure)
        {
            return new Result<int>.Failed(validationFailure.Failure);
        }

        // The null approval id marks the reference check as a create.
        var referenceQuery = ProductApprovalCommandValidation.CreateReferenceQuery(request, null);
        var referenceState = await repository.GetReferenceStateAsync(referenceQuery, cancellationToken);
        if (ProductApprovalCommandValidation.Validate(referenceState, referenceQuery) is Result.Failed mismatchFailure)
        {
            return new Result<int>.Failed(mismatchFailure.Failure);
        }

        string number;
        // Database-allocated types ignore request.Number. Other types must supply one, and a
        // number that is empty after normalization is rejected.
        if (ProductApprovalNumberPolicy.IsDatabaseAllocated(request.ApprovalTypeId))
        {
            number = await numberAllocator.AllocateNextProductApprovalNumberAsync(request.ApprovalTypeId, cancellationToken);
        }
        else
        {
            number = ProductApprovalNumberPolicy.Normalize(request.Number);
            if (number.Length == 0)
            {
                return Result.ValidationFailed<int>("Godkjenningsnummer må fylles ut.");
            }

            await repository.EnsureNumberIsAvailableAsync(request.ApprovalTypeId, number, null, cancellationToken);
        }

        // The entity and its relations come from the same request with the chosen number. The id
        // that AddAsync returns is the one ExecuteAsync uses afterwards.
        var approvalId = await repository.AddAsync(
            ProductApprovalCommandMapping.CreateEntity(request, number),
            ProductApprovalCommandMapping.CreateRelations(request),
            cancellationToken);
        return Result.Success(approvalId);
    }
}
