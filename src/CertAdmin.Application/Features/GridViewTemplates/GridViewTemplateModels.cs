/*
 * Shapes for grid view templates: GridViewTemplateDto carries a stored template to callers, while
 * GridViewTemplateSaveDto carries save input that GridViewTemplateMutationBuilder trims, validates
 * and checks against the caller's rights.
 */
namespace CertAdmin.Application.Features.GridViewTemplates;

public class GridViewTemplateDto
{
    public int Id { get; set; }

    public string StorageKey { get; set; }

    public string Name { get; set; }

    public string PayloadJson { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }
    public GridViewTemplateVisibilityDto Visibility { get; set; }

    public bool IsOwnedByCurrentUser { get; set; }

    public string? OwnerName { get; set; }

    public string? OwnerEmail { get; set; }

    public List<string> SharedWithEmployeeEmails { get; set; } = new();
}

public class GridViewTemplateSaveDto
{
    public string StorageKey { get; set; }

    public string Name { get; set; }

    public string PayloadJson { get; set; }
    /// <summary>
    /// When left null, GridViewTemplateMutationBuilder uses the enum's zero value, which must still
    /// pass Enum.IsDefined.
    /// </summary>
    public GridViewTemplateVisibilityDto? Visibility { get; set; }

    public List<string>? SharedWithEmployeeEmails { get; set; }
}
