/*
 * Declares create, read, update and delete for approval disciplines and their standards. Reads
 * return nullable domain entities, and updates and deletes take those entities, so callers load an
 * entity first and pass it back. Creates and updates return DTOs. Association reads return one
 * shared type for disciplines and standards.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.ApprovalDisciplines;

public interface IApprovalDisciplineRepository
{
    Task<ApprovalDiscipline?> GetApprovalDisciplineAsync(int approvalDisciplineId, CancellationToken cancellationToken);
    Task<ApprovalStandard?> GetApprovalStandardAsync(int approvalStandardId, CancellationToken cancellationToken);
    Task<ApprovalDisciplineAssociations> GetApprovalDisciplineAssociationsAsync(int approvalDisciplineId, CancellationToken cancellationToken);
    /// <summary>
    /// Returns the same associations type as the discipline variant but is keyed by a standard id.
    /// </summary>
    Task<ApprovalDisciplineAssociations> GetApprovalStandardAssociationsAsync(int approvalStandardId, CancellationToken cancellationToken);

    public Task<ApprovalDisciplineDto> CreateApprovalDisciplineAsync(ApprovalDisciplineCreateUpdateDto approvalDiscipline, CancellationToken cancellationToken);
    /// <summary>
    /// Takes the loaded entity and the same DTO type used for creation, so one DTO shape serves
    /// both create and update.
    /// </summary>
    Task<ApprovalDisciplineDto> UpdateApprovalDisciplineAsync(ApprovalDiscipline approvalDiscipline, ApprovalDisciplineCreateUpdateDto update, CancellationToken cancellationToken);

    Task<ApprovalStandardDto> CreateApprovalStandardAsync(ApprovalStandardCreateUpdateDto approvalStandard, CancellationToken cancellationToken);
    Task<ApprovalStandardDto> UpdateApprovalStandardAsync(ApprovalStandard approvalStandard, ApprovalStandardCreateUpdateDto update, CancellationToken cancellationToken);

    /// <summary>
    /// Deletes return a bare Task; callers can read associations first with the methods above.
    /// </summary>
    Task DeleteApprovalDisciplineAsync(ApprovalDiscipline approvalDiscipline, CancellationToken cancellationToken);
    Task DeleteApprovalStandardAsync(ApprovalStandard approvalStandard, CancellationToken cancellationToken);
}
