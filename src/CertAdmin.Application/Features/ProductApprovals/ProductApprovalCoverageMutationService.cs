/*
 * Wraps the coverage repository's create, update and delete calls in Result values. A coverage
 * that links a certificate to itself is a validation failure and never reaches the repository.
 * When the repository finds nothing to update or delete, the result is not found.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.ProductApprovals;

/// <summary>
/// Creates, updates and deletes coverage links between approvals, as the duplicate service does for duplicates.
/// </summary>
public sealed class ProductApprovalCoverageMutationService(IApprovalCoverageRepository repository)
{
    public async Task<Result<ApprovalCoverageDto>> CreateCoverageAsync(
        ApprovalCoverageCreateDto dto,
        string? createdBy,
        CancellationToken cancellationToken)
    {
        // Runs before any repository call, so a self-link is never written; for example, main 5
        // with covered 5 fails here.
        if (dto.MainCertificateId == dto.CoveredCertificateId)
        {
            return Result.ValidationFailed<ApprovalCoverageDto>("Covered certificates must be different.");
        }

        // A null creator is passed on as an empty string.
        return Result.Success(await repository.CreateAsync(dto, createdBy ?? string.Empty, cancellationToken));
    }

    public async Task<Result<ApprovalCoverageDto>> UpdateCoverageAsync(
        int id,
        ApprovalCoverageUpdateDto dto,
        CancellationToken cancellationToken)
    {
        if (dto.MainCertificateId == dto.CoveredCertificateId)
        {
            return Result.ValidationFailed<ApprovalCoverageDto>("Covered certificates must be different.");
        }

        var coverage = await repository.UpdateAsync(dto, cancellationToken);
        // The id is used only in the not-found message; the repository receives the dto alone.
        return coverage is not null
            ? Result.Success(coverage)
            : Result.NotFound<ApprovalCoverageDto>($"Coverage with ID {id} not found");
    }

    public async Task<Result> DeleteCoverageAsync(int id, CancellationToken cancellationToken)
    {
        return await repository.DeleteAsync(id, cancellationToken)
            ? Result.Success()
            : Result.NotFound($"Coverage with ID {id} not found");
    }
}
