/*
 * Holds role name constants and a fixed ordering that runs from Personsertifisering first to
 * Administrator last.
 */
namespace CertAdmin.Application.Utility;

public static class AuthorizationRole
{
    public const string Administrator = "Administrator";
    public const string SICmedarbeider = "SIC-medarbeider";
    public const string Prosjektleder = "Prosjektleder";
    public const string Forskningsleder = "Forskningsleder";
    public const string Personsertifisering = "Personsertifisering";

    public static readonly List<string> OrderedRoles =
    [
        Personsertifisering,
        Forskningsleder,
        Prosjektleder,
        SICmedarbeider,
        Administrator
    ];

    /// <summary>
    /// Returns the position of the role in OrderedRoles, ignoring case, so "administrator" gives 4,
    /// and returns -1 for an unknown name.
    /// </summary>
    public static int GetRoleIndex(string role)
        => OrderedRoles.FindIndex(knownRole =>
            string.Equals(knownRole, role, StringComparison.OrdinalIgnoreCase));
}
