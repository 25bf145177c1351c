/*
 * Existence checks for the issuer, employer, standard, person approval and certified person ids
 * that a person approval write refers to. A further call reads an approval's number, which may be
 * null.
 */
namespace CertAdmin.Application.Features.PersonApprovals;

public interface IPersonApprovalMutationFacts
{
    Task<bool> IssuerExistsAsync(int issuerId, CancellationToken cancellationToken = default);
    Task<bool> EmployerExistsAsync(int employerId, CancellationToken cancellationToken = default);
    Task<bool> StandardExistsAsync(int standardId, CancellationToken cancellationToken = default);
    Task<bool> PersonApprovalExistsAsync(int personApprovalId, CancellationToken cancellationToken = default);
    Task<bool> CertifiedPersonExistsAsync(int certifiedPersonId, CancellationToken cancellationToken = default);
    Task<string?> GetNumberAsync(int personApprovalId, CancellationToken cancellationToken = default);
}
