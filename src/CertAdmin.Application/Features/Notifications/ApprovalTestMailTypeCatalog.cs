/*
 * Holds the fixed person and product mail type lists for approval test sends, checks a caller's
 * requested types against one of the lists, and maps a type name to its configured template. A
 * null or empty request selects the whole list. Each switch covers exactly the names in its
 * matching array, so every name in a valid selection maps without throwing, while any other name
 * throws InvalidOperationException.
 */
using CertAdmin.Application.Email;

namespace CertAdmin.Application.Features.Notifications;

internal static class ApprovalTestMailTypeCatalog
{
    /// <summary>
    /// Person mail types, in the order used for the default selection and for the "Must be one of"
    /// list in error messages.
    /// </summary>
    internal static readonly string[] PersonMailTypes =
    [
        "RenewalReminder",
        "ExpiredNotification",
        "MissingInvoiceNotification",
        "MidtermReportingNotification",
    ];

    /// <summary>
    /// Product mail types, 14 entries. Each needs a matching arm in GetProductEmailConfig; a name
    /// added here without an arm passes validation but throws later when mapped.
    /// </summary>
    internal static readonly string[] ProductMailTypes =
    [
        "TechnicalApprovalToday",
        "TechnicalApprovalReminder",
        "TechnicalApprovalNineMonths",
        "ProductCertificateSanitaryRenewal",
        "ProductCertificateOtherRenewal",
        "ProductCertificateLadderReminder",
        "ProductCertificateSanitaryToday",
        "ProductCertificateLadderToday",
        "ProductCertificateOtherToday",
        "EnvironmentCertificate",
        "EnvironmentCertificateToday",
        "CprCertificate",
        "CprCertificateReminder",
        "CprCertificateToday",
    ];

    internal static ApprovalTestMailTypeSelection ResolvePersonMailTypes(
        IReadOnlyCollection<string>? requestedMailTypes)
    {
        return ResolveMailTypes(requestedMailTypes, PersonMailTypes);
    }

    internal static ApprovalTestMailTypeSelection ResolveProductMailTypes(
        IReadOnlyCollection<string>? requestedMailTypes)
    {
        return ResolveMailTypes(requestedMailTypes, ProductMailTypes);
    }

    internal static PersonEmailConfig GetPersonEmailConfig(
        string mailType,
        PersonEmailTemplates templates)
    {
        // Matching is exact and case-sensitive, so "renewalreminder" falls to the throwing arm.
        return mailType switch
        {
            "RenewalReminder" => templates.RenewalReminder,
            "ExpiredNotification" => templates.ExpiredNotification,
            "MissingInvoiceNotification" => templates.MissingInvoiceNotification,
            "MidtermReportingNotification" => templates.MidtermReportingNotification,
            _ => throw new InvalidOperationException(
                $"Unsupported person approval test mail type '{mailType}'."),
        };
    }

    internal static EmailConfig GetProductEmailConfig(
        string mailType,
        EmailTemplates templates)
    {
        return mailType switch
        {
            "TechnicalApprovalToday" => templates.TechnicalApprovalToday,
            "TechnicalApprovalReminder" => templates.TechnicalApprovalReminder,
            "TechnicalApprovalNineMonths" => templates.TechnicalApprovalNineMonths,
            "ProductCertificateSanitaryRenewal" => templates.ProductCertificateSanitaryRenewal,
            "ProductCertificateOtherRenewal" => templates.ProductCertificateOtherRenewal,
            "ProductCertificateLadderReminder" => templates.ProductCertificateLadderReminder,
            "ProductCertificateSanitaryToday" => templates.ProductCertificateSanitaryToday,
            "ProductCertificateLadderToday" => templates.ProductCertificateLadderToday,
            "ProductCertificateOtherToday" => templates.ProductCertificateOtherToday,
            "EnvironmentCertificate" => templates.EnvironmentCertificate,
            "EnvironmentCertificateToday" => templates.EnvironmentCertificateToday,
            "CprCertificate" => templates.CprCertificate,
            "CprCertificateReminder" => templates.CprCertificateReminder,
            "CprCertificateToday" => templates.CprCertificateToday,
            _ => throw new InvalidOperationException(
                $"Unsupported product approval test mail type '{mailType}'."),
        };
    }

    /// <summary>
    /// Returns either every requested name or an error listing every rejected name. Nothing is
    /// partly accepted.
    /// </summary>
    private static ApprovalTestMailTypeSelection ResolveMailTypes(
        IReadOnlyCollection<string>? requestedMailTypes,
        IReadOnlyList<string> allowedMailTypes)
    {
        // A null or zero-count request copies the whole allowed list. For example, a null request
        // for person types yields all four names.
        var types = requestedMailTypes is { Count: > 0 }
            ? requestedMailTypes.ToArray()
            : allowedMailTypes.ToArray();
        // Duplicates are not removed, so ["CprCertificate", "CprCertificate"] comes back as two
        // entries. The comparison is ordinal.
        var invalid = types
            .Where(mailType => !allowedMailTypes.Contains(mailType))
            .ToArray();
        if (invalid.Length > 0)
        {
            // For example, ["RenewalReminder", "Foo"] against person types gives "Invalid mail
            // type(s): Foo. Must be one of: RenewalReminder, ExpiredNotification,
            // MissingInvoiceNotification, MidtermReportingNotification".
            return ApprovalTestMailTypeSelection.Invalid(
                $"Invalid mail type(s): {string.Join(", ", invalid)}. Must be one of: " +
                $"{string.Join(", ", allowedMailTypes)}");
        }
        return ApprovalTestMailTypeSelection.Valid(types);
    }
}

/// <summary>
/// IsValid tells which of the two factory shapes was built: MailTypes is filled only when valid,
/// and ErrorMessage is set only when invalid.
/// </summary>
internal sealed record ApprovalTestMailTypeSelection(
    bool IsValid,
    IReadOnlyList<string> MailTypes,
    string? ErrorMessage)
{
    public static ApprovalTestMailTypeSelection Valid(IReadOnlyList<string> mailTypes) =>
        new(true, mailTypes, null);

    /// <summary>
    /// MailTypes is an empty array rather than null, so callers can enumerate it without a null
    /// check.
    /// </summary>
    public static ApprovalTestMailTypeSelection Invalid(string errorMessage) =>
        new(false, Array.Empty<string>(), errorMessage);
}
