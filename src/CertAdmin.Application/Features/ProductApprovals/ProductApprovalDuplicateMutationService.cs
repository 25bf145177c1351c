/*
 * Validates create, update, delete and reassign requests for approval duplicate links, passes them
 * to the duplicate repository, and turns each outcome into a Result. A request naming two
 * certificates is rejected before any repository call when both ids are equal. Only reassignment
 * runs inside a unit-of-work transaction; the other operations call the repository directly.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;

namespace CertAdmin.Application.Features.ProductApprovals;

public sealed class ProductApprovalDuplicateMutationService
{
    private readonly IApprovalDuplicateRepository repository;
    private readonly IUnitOfWork unitOfWork;

    public ProductApprovalDuplicateMutationService(
        IApprovalDuplicateRepository repository,
        IUnitOfWork unitOfWork)
    {
        this.repository = repository;
        this.unitOfWork = unitOfWork;
    }

    public async Task<Result<ApprovalDuplicateDto>> CreateDuplicateAsync(
        ApprovalDuplicateCreateDto dto,
        string? createdBy,
        CancellationToken cancellationToken)
    {
        // A certificate can never be stored as a duplicate of itself, because this check returns a
        // validation failure before the repository is called.
        if (dto.MainCertificateId == dto.DuplicateCertificateId)
        {
            return Result.ValidationFailed<ApprovalDuplicateDto>(
                "Duplicate certificates must be different.");
        }

        var duplicate = await repository.CreateAsync(dto, createdBy, cancellationToken);
        return Result.Success(duplicate);
    }

    public async Task<Result<ApprovalDuplicateDto>> UpdateDuplicateAsync(
        int id,
        ApprovalDuplicateUpdateDto dto,
        CancellationToken cancellationToken)
    {
        if (dto.MainCertificateId == dto.DuplicateCertificateId)
        {
            return Result.ValidationFailed<ApprovalDuplicateDto>(
                "Duplicate certificates must be different.");
        }

        var duplicate = await repository.UpdateAsync(dto, cancellationToken);
        // A null from the repository means nothing was updated, and it is reported as not found
        // with the id in the message.
        return duplicate is not null
            ? Result.Success(duplicate)
            : Result.NotFound<ApprovalDuplicateDto>($"Duplicate with ID {id} not found");
    }

    public async Task<Result> DeleteDuplicateAsync(int id, CancellationToken cancellationToken)
    {
        var deleted = await repository.DeleteAsync(id, cancellationToken);
        return deleted
            ? Result.Success()
            : Result.NotFound($"Duplicate with ID {id} not found");
    }

    /// <summary>
    /// Not async: the validation failure comes back as an already completed task, and the valid
    /// path returns the transaction task directly.
    /// </summary>
    public Task<Result> ReassignDuplicatesAsync(
        ApprovalDuplicateReassignDto dto,
        string? createdBy,
        CancellationToken cancellationToken)
    {
        if (dto.CurrentMainCertificateId == dto.NewMainCertificateId)
        {
            return Task.FromResult(Result.ValidationFailed(
                "Current and new main certificates must be different."));
        }

        // ReassignAsync receives the token that the unit of work supplies. Success is returned
        // only after it completes without throwing.
        return unitOfWork.ExecuteInTransactionAsync(
            async transactionCancellationToken =>
            {
                await repository.ReassignAsync(dto, createdBy, transactionCancellationToken);
                return Result.Success();
            },
            cancellationToken);
    }
}
