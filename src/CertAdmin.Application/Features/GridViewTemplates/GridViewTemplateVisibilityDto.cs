/*
 * Template visibility levels with explicit values from 0 to 3, so each number stays fixed even if
 * the members are reordered.
 */
namespace CertAdmin.Application.Features.GridViewTemplates;

public enum GridViewTemplateVisibilityDto
{
    Private = 0,
    Shared = 1,
    Public = 2,
    ResearchGroup = 3
}
