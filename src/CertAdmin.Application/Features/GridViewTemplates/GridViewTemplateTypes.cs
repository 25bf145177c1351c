namespace CertAdmin.Application.Features.GridViewTemplates;

/// <summary>A saved grid view as the builder has checked it, ready for the repository.</summary>
public sealed record GridViewTemplateMutationData(
    string StorageKey,
    string Name,
    string PayloadJson,
    GridViewTemplateVisibilityDto Visibility,
    IReadOnlyList<int> SharedWithEmployeeIds);

/// <summary>An active employee that a grid view can be shared with.</summary>
public sealed record GridViewTemplateSharedEmployee(int Id, string NormalizedEmail);

/// <summary>Who owns a saved grid view.</summary>
public sealed record GridViewTemplateOwnership(int OwnerEmployeeId);

/// <summary>
/// Whose grid views the list query shows: the employee's own, those shared with the employee, the public
/// ones, and those of the employee's research group (by head of research).
/// </summary>
public sealed record GridViewTemplateVisibilityScope(int EmployeeId, int? HeadOfResearchId);
