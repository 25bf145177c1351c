/*
 * Translates a mail type name to a template key in two steps. A renamed entry wins; otherwise a
 * name in the unchanged set maps to itself, and any other name yields null. Both lookups are
 * ordinal, so the case must match exactly.
 */
namespace CertAdmin.Application.Features.Notifications;

/// <summary>Maps domain email-type names to <see cref="CertAdmin.Domain.Notifications.NotificationDispatchRoute.EmailTemplateKey"/>.</summary>
internal static class NotificationEmailTemplateKeys
{
    /// <summary>
    /// Maps a source name to a different key. ProductCertificateLadderRenewal and
    /// ProductCertificateOtherRenewal both end up as the key "ProductCertificateOtherRenewal".
    /// </summary>
    private static readonly Dictionary<string, string> RenamedKeys = new(StringComparer.Ordinal)
    {
        ["TechnicalApprovalToday"] = "TechnicalApprovalExpired",
        ["TechnicalApprovalNineMonths"] = "TechnicalApprovalNineMonth",
        ["ProductCertificateLadderRenewal"] = "ProductCertificateOtherRenewal",
        ["ProductCertificateSanitaryToday"] = "ProductCertificateSanitaryExpired",
        ["ProductCertificateLadderToday"] = "ProductCertificateLadderExpired",
        ["ProductCertificateOtherToday"] = "ProductCertificateOtherExpired",
        ["EnvironmentCertificate"] = "EnvironmentCertificateRenewal",
        ["EnvironmentCertificateToday"] = "EnvironmentCertificateExpired",
        ["CprCertificate"] = "CprCertificateRenewal",
        ["CprCertificateToday"] = "CprCertificateExpired",
        ["RenewalReminder"] = "PersonApprovalRenewal",
        ["ExpiredNotification"] = "PersonApprovalExpired",
        ["MissingInvoiceNotification"] = "PersonApprovalMissingInvoice",
        ["MidtermReportingNotification"] = "PersonApprovalMidtermReporting",
    };

    /// <summary>
    /// Names that are already valid keys. They are consulted only when no rename matched.
    /// </summary>
    private static readonly HashSet<string> UnchangedKeys = new(StringComparer.Ordinal)
    {
        "TechnicalApprovalReminder",
        "ProductCertificateSanitaryRenewal",
        "ProductCertificateOtherRenewal",
        "ProductCertificateLadderReminder",
        "CprCertificateReminder",
        "TechnicalApprovalInternalRevision",
        "ProductCertificateInternalRevision",
        "CprCertificateInternalRevision",
    };

    internal static string? ToEmailTemplateKey(string mailType)
    {
        // A missing name gives null here, because the value type is a reference type.
        var key = RenamedKeys.GetValueOrDefault(mailType);
        if (key is not null)
        {
            return key;
        }

        // For example, "CprCertificateReminder" returns itself, "CprCertificateToday" has already
        // returned "CprCertificateExpired" above, and "Foo" returns null.
        return UnchangedKeys.Contains(mailType) ? mailType : null;
    }
}
