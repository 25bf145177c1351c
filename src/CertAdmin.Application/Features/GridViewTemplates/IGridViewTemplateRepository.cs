/*
 * Template writes. Create and update take mutation data plus the acting employee's id and return
 * the saved DTO. Delete by id returns a boolean, and the bulk delete for one owner and storage key
 * returns an int.
 */
namespace CertAdmin.Application.Features.GridViewTemplates;

public interface IGridViewTemplateRepository
{
    Task<GridViewTemplateDto> CreateTemplateAsync(
        GridViewTemplateMutationData templateData,
        int currentEmployeeId,
        CancellationToken cancellationToken = default);

    Task<GridViewTemplateDto> UpdateTemplateAsync(
        int id,
        GridViewTemplateMutationData templateData,
        int currentEmployeeId,
        CancellationToken cancellationToken = default);

    Task<bool> DeleteTemplateAsync(int id, CancellationToken cancellationToken = default);

    Task<int> DeleteTemplatesByStorageKeyAsync(
        int ownerEmployeeId,
        string storageKey,
        CancellationToken cancellationToken = default);
}
