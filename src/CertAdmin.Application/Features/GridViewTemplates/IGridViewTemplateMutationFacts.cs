/*
 * Reads that template writes rely on. One checks name uniqueness per owner and storage key, with
 * an optional current template id. One resolves normalized emails to active employees for sharing,
 * and one returns a template's ownership, which may be null.
 */
namespace CertAdmin.Application.Features.GridViewTemplates;

public interface IGridViewTemplateMutationFacts
{
    Task<bool> TemplateNameExistsAsync(
        int ownerEmployeeId,
        string storageKey,
        string name,
        int? currentTemplateId,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<GridViewTemplateSharedEmployee>> GetActiveEmployeesByNormalizedEmailAsync(
        IReadOnlyCollection<string> normalizedEmails,
        CancellationToken cancellationToken = default);

    Task<GridViewTemplateOwnership?> GetTemplateOwnershipAsync(
        int id,
        CancellationToken cancellationToken = default);
}
