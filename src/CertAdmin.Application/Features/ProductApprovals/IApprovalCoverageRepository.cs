/*
 * Coverage writes. Create records a createdBy string, update takes only a DTO with no separate id,
 * and delete by id returns a boolean.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IApprovalCoverageRepository
{
    Task<ApprovalCoverageDto> CreateAsync(
        ApprovalCoverageCreateDto dto,
        string createdBy,
        CancellationToken cancellationToken);

    Task<ApprovalCoverageDto> UpdateAsync(
        ApprovalCoverageUpdateDto dto,
        CancellationToken cancellationToken);

    Task<bool> DeleteAsync(int id, CancellationToken cancellationToken);
}
