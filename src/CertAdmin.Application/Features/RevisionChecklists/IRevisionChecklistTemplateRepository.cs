/*
 * Write contract for checklist templates. Create and update take the same
 * RevisionChecklistTemplateUpdateDto, and only the update result is nullable.
 */
namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionChecklistTemplateRepository
{
    Task<RevisionChecklistTemplateDto> CreateTemplateAsync(
        RevisionChecklistTemplateUpdateDto dto,
        CancellationToken cancellationToken = default);


    Task<RevisionChecklistTemplateDto?> UpdateTemplateAsync(
        int id,
        RevisionChecklistTemplateUpdateDto dto,
        CancellationToken cancellationToken = default);
}
