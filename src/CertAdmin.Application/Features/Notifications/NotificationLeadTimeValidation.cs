/*
 * Checks the lead-time settings of notification mail templates and yields one readable message per
 * problem. The two overloads walk the product and person template sets, build a config path for
 * each entry, and pass each config to Check. Check ignores absent configs and flags missing or
 * negative lead times. The output is lazy, so nothing is checked until the caller enumerates it.
 */
using System.Collections.Generic;
using System.Globalization;

using CertAdmin.Application.Email;

namespace CertAdmin.Application.Features.Notifications;

public static class NotificationLeadTimeValidation
{
    public static IEnumerable<string> Validate(EmailTemplates? templates)
    {
        if (templates is null)
        {
            yield break;
        }

        // Walks every enum value, so a new template kind is checked as soon as the mapping returns
        // its config.
        foreach (ProductApprovalNotificationTemplate template
                 in System.Enum.GetValues<ProductApprovalNotificationTemplate>())
        {
            EmailConfig? config = ProductApprovalNotificationTemplateMapping.GetEmailConfig(template, templates);
            // For example, this produces a message path such as
            // "CertMail:Templates:<value>:LeadTimeMonths".
            string? problem = Check($"CertMail:Templates:{template}", config?.LeadTimeMonths, config);
            if (problem is not null)
            {
                yield return problem;
            }
        }
    }

    public static IEnumerable<string> Validate(PersonEmailTemplates? templates)
    {
        if (templates is null)
        {
            yield break;
        }

        (string Path, PersonEmailConfig? Config)[] entries =
        [
            ("RenewalReminder", templates.RenewalReminder),
            ("ExpiredNotification", templates.ExpiredNotification),
            ("MissingInvoiceNotification", templates.MissingInvoiceNotification),
            ("MidtermReportingNotification", templates.MidtermReportingNotification),
        ];

        // This list is fixed, so a new person template property is checked only once it is added
        // above.
        foreach ((string path, PersonEmailConfig? config) in entries)
        {
            string? problem = Check(
                "PersonCertMail:Templates:" + path,
                config?.LeadTimeMonths,
                config);
            if (problem is not null)
            {
                yield return problem;
            }
        }
    }

    /// <summary>
    /// Returns null when there is no problem. Config is used only for its null test, so
    /// unconfigured mail types pass, and a value of 0 is accepted.
    /// </summary>
    private static string? Check(string path, int? leadTimeMonths, object? config)
    {
        if (config is null)
        {
            return null;
        }

        if (!leadTimeMonths.HasValue)
        {
            return $"{path}:LeadTimeMonths is missing. Every configured mail type must say how many months before expiry it goes out (0 for the expiry notices themselves).";
        }

        if (leadTimeMonths.Value < 0)
        {
            // Invariant culture makes -1 render as "-1" on every locale.
            return $"{path}:LeadTimeMonths is {leadTimeMonths.Value.ToString(CultureInfo.InvariantCulture)}. A lead time is counted before expiry and cannot be negative.";
        }

        return null;
    }
}
