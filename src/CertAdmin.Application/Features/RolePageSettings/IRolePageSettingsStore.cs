/*
 * Settings store with a read-all call and a replace call that takes a list of settings and returns
 * a list of settings.
 */
namespace CertAdmin.Application.Features.RolePageSettings;

public interface IRolePageSettingsStore
{
    Task<List<RolePageSettingsDto>> GetAllAsync(CancellationToken cancellationToken);

    Task<List<RolePageSettingsDto>> ReplaceAllAsync(
        IReadOnlyList<RolePageSettingsDto> settings,
        CancellationToken cancellationToken);
}
