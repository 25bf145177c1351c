/*
 * Duplicate writes. Create and update may return null, and delete by id returns a boolean.
 * Reassign takes a DTO and a createdBy string and returns no value.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IApprovalDuplicateRepository
{
    Task<ApprovalDuplicateDto?> CreateAsync(
        ApprovalDuplicateCreateDto dto,
        string createdBy,
        CancellationToken cancellationToken);

    Task<ApprovalDuplicateDto?> UpdateAsync(
        ApprovalDuplicateUpdateDto dto,
        CancellationToken cancellationToken);

    Task<bool> DeleteAsync(int id, CancellationToken cancellationToken);

    Task ReassignAsync(
        ApprovalDuplicateReassignDto dto,
        string createdBy,
        CancellationToken cancellationToken);
}
