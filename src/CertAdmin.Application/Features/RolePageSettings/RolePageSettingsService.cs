/*
 * Reads and replaces per-role page access settings, and works out which pages the signed-in
 * employee may open. GetCurrentAccessAsync resolves the current employee and grants every page to
 * the Administrator and SIC-medarbeider roles. For other employees it takes the union of the
 * stored page lists for their configurable roles. UpdateSettingsAsync passes the request through
 * Normalize, which accepts only a complete set of configurable roles with known page ids, and then
 * replaces all stored settings with the result. Page lists built here follow the order of
 * RolePageCatalog.AllPageIds.
 */
namespace CertAdmin.Application.Features.RolePageSettings;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;

public sealed class RolePageSettingsDto
{
    [Required]
    public string Role { get; init; } = null!;

    [Required]
    public List<string> AllowedPageIds { get; init; } = [];
}

public sealed class RolePageSettingsUpdateDto
{
    [Required]
    public List<RolePageSettingsDto> Roles { get; init; } = [];
}

/// <summary>
/// Unrestricted callers still get every catalog page id in AllowedPageIds.
/// </summary>
public sealed class CurrentRolePageAccessDto
{
    public bool HasUnrestrictedAccess { get; init; }

    public List<string> AllowedPageIds { get; init; } = [];
}

public sealed class RolePageSettingsService
{
    private readonly IRolePageSettingsStore _store;
    private readonly ICurrentEmployeeResolver _currentEmployeeResolver;

    public RolePageSettingsService(
        IRolePageSettingsStore store,
        ICurrentEmployeeResolver currentEmployeeResolver)
    {
        _store = store;
        _currentEmployeeResolver = currentEmployeeResolver;
    }

    public Task<List<RolePageSettingsDto>> GetSettingsAsync(CancellationToken cancellationToken)
    {
        return _store.GetAllAsync(cancellationToken);
    }

    public async Task<Result<CurrentRolePageAccessDto>> GetCurrentAccessAsync(CancellationToken cancellationToken)
    {
        var employeeResult = await _currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        // A failure from the resolver is passed on unchanged, only re-typed for this result.
        if (employeeResult is Result<CurrentEmployeeResolution>.Failed failed)
        {
            return new Result<CurrentRolePageAccessDto>.Failed(failed.Failure);
        }

        var employee = employeeResult.Value.Employee;
        // A signed-in user with no active employee record gets an unauthorized result.
        if (employee is null)
        {
            return Result.Unauthorized<CurrentRolePageAccessDto>(
                "Innlogget bruker finnes ikke som aktiv ansatt.");
        }

        // Role names match case-insensitively, and either of these two roles skips the stored
        // settings entirely.
        if (employee.Roles.Any(role => string.Equals(role, "Administrator", StringComparison.OrdinalIgnoreCase)
            || string.Equals(role, "SIC-medarbeider", StringComparison.OrdinalIgnoreCase)))
        {
            return Result.Success(new CurrentRolePageAccessDto
            {
                HasUnrestrictedAccess = true,
                AllowedPageIds = [.. RolePageCatalog.AllPageIds]
            });
        }

        // Roles outside the configurable set are dropped, so they contribute no pages.
        var effectiveRoles = employee.Roles
            .Where(RolePageCatalog.IsConfigurableRole)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        var settings = await _store.GetAllAsync(cancellationToken);
        // Example: roles A and B, where A allows p1 and B allows p2, give p1 and p2 in catalog
        // order. Setting roles match case-insensitively, but page ids must match exactly.
        var allowedPageIds = RolePageCatalog.AllPageIds
            .Where(pageId => settings.Any(setting =>
                effectiveRoles.Contains(setting.Role)
                && setting.AllowedPageIds.Contains(pageId, StringComparer.Ordinal)))
            .ToList();

        return Result.Success(new CurrentRolePageAccessDto
        {
            HasUnrestrictedAccess = false,
            AllowedPageIds = allowedPageIds
        });
    }

    public async Task<Result<List<RolePageSettingsDto>>> UpdateSettingsAsync(
        RolePageSettingsUpdateDto update,
        CancellationToken cancellationToken)
    {
        var normalized = Normalize(update);
        if (normalized is null)
        {
            return Result.ValidationFailed<List<RolePageSettingsDto>>(
                "Innstillingene må inneholde hver konfigurerbare rolle nøyaktig én gang og bare gyldige sider.");
        }

        // The caller receives the list the store returns, not the normalized input.
        var saved = await _store.ReplaceAllAsync(normalized, cancellationToken);
        return Result.Success(saved);
    }

    private static List<RolePageSettingsDto>? Normalize(RolePageSettingsUpdateDto? update)
    {
        // A null request, or a role count different from the configurable set, is rejected at
        // once.
        if (update?.Roles is null || update.Roles.Count != RolePageCatalog.ConfigurableRoles.Count)
        {
            return null;
        }

        var settingsByRole = new Dictionary<string, RolePageSettingsDto>(StringComparer.OrdinalIgnoreCase);
        foreach (var setting in update.Roles)
        {
            // Any null entry, unknown role, null or unknown page id, or repeated role rejects the
            // whole request. TryAdd ignores case, so two entries differing only in letter case
            // count as duplicates.
            if (setting is null
                || string.IsNullOrWhiteSpace(setting.Role)
                || !RolePageCatalog.IsConfigurableRole(setting.Role)
                || setting.AllowedPageIds is null
                || setting.AllowedPageIds.Any(pageId => string.IsNullOrWhiteSpace(pageId) || !RolePageCatalog.IsKnownPageId(pageId))
                || !settingsByRole.TryAdd(setting.Role, setting))
            {
                return null;
            }
        }

        // Together with the count check and the duplicate check, this catches any configurable
        // role that was left out.
        if (RolePageCatalog.ConfigurableRoles.Any(role => !settingsByRole.ContainsKey(role)))
        {
            return null;
        }

        // Output follows the catalog's role order and spelling. Page ids are deduplicated and
        // reordered, so p2, p1, p2 becomes p1, p2 when the catalog lists p1 first.
        return RolePageCatalog.ConfigurableRoles.Select(role =>
        {
            var selectedPages = settingsByRole[role].AllowedPageIds.ToHashSet(StringComparer.Ordinal);
            return new RolePageSettingsDto
            {
                Role = role,
                AllowedPageIds = RolePageCatalog.AllPageIds.Where(selectedPages.Contains).ToList()
            };
        }).ToList();
    }
}
