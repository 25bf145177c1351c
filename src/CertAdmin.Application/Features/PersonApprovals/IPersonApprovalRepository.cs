/*
 * Person approval writes that return the saved DTO: a standalone create, a create for a certified
 * person given by id, and an update by id that takes its own update DTO.
 */
namespace CertAdmin.Application.Features.PersonApprovals;

public interface IPersonApprovalRepository
{
    Task<PersonApprovalDto> CreatePersonApprovalAsync(
        PersonApprovalCreateDto personApprovalDto,
        CancellationToken cancellationToken = default);

    Task<PersonApprovalDto> CreatePersonApprovalForCertifiedPersonAsync(
        int certifiedPersonId,
        PersonApprovalCreateDto personApprovalDto,
        CancellationToken cancellationToken = default);

    Task<PersonApprovalDto> UpdatePersonApprovalAsync(
        int personApprovalId,
        PersonApprovalUpdateDto personApprovalDto,
        CancellationToken cancellationToken = default);
}
