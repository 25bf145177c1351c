/*
 * Declares three list reads: disciplines alone, disciplines with their standards, and standards
 * alone. Each returns a mutable List of DTOs.
 */
namespace CertAdmin.Application.Features.ApprovalDisciplines;

public interface IApprovalDisciplineQuery
{
    Task<List<ApprovalDisciplineDto>> GetApprovalDisciplinesAsync(CancellationToken cancellationToken);
    Task<List<ApprovalDisciplineDto>> GetApprovalDisciplinesWithApprovalStandardsAsync(CancellationToken cancellationToken);
    Task<List<ApprovalStandardDto>> GetApprovalStandardsAsync(CancellationToken cancellationToken);
}
