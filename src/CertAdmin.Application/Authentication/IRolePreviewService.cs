/*
 * Declares a synchronous mapping from a sequence of actual role names to a read-only list of
 * effective role names.
 */
namespace CertAdmin.Application.Authentication;

public interface IRolePreviewService
{
    IReadOnlyList<string> ResolveEffectiveRoles(IEnumerable<string> actualRoles);
}
