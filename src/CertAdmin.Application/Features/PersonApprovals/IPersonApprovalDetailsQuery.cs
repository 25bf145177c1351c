/*
 * Loads one person approval by id. The result may be null.
 */
namespace CertAdmin.Application.Features.PersonApprovals;

public interface IPersonApprovalDetailsQuery
{
    Task<PersonApprovalDto?> GetPersonApprovalAsync(int id, CancellationToken cancellationToken);
}
