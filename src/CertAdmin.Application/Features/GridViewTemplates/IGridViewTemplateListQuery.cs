/*
 * Lists the grid view templates for one storage key within a visibility scope.
 */
namespace CertAdmin.Application.Features.GridViewTemplates;

public interface IGridViewTemplateListQuery
{
    Task<List<GridViewTemplateDto>> GetTemplatesAsync(
        GridViewTemplateVisibilityScope scope,
        string storageKey,
        CancellationToken cancellationToken = default);
}
