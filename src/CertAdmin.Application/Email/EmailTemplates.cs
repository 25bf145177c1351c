/*
 * Plain settable option classes for mail templates and CC recipients. EmailTemplates and
 * CcRecipientsConfig hang off CertificateMailOptions, and the Person variants hang off
 * PersonCertificateMailOptions. EmailConfig is also used by RevisionChecklistMailOptions. Every
 * template slot is a nullable EmailConfig or PersonEmailConfig, so an unset slot stays null rather
 * than becoming an enabled default. None of these types holds logic of its own.
 */
namespace CertAdmin.Application.Email;

public class EmailTemplates
{
    // Technical approvals
    public EmailConfig? TechnicalApprovalToday { get; set; }

    // Technical approvals — reminders
    public EmailConfig? TechnicalApprovalReminder { get; set; }
    public EmailConfig? TechnicalApprovalNineMonths { get; set; }

    // Produktgrupper — sanitary — reminders
    public EmailConfig? ProductCertificateSanitaryRenewal { get; set; }
    public EmailConfig? ProductCertificateOtherRenewal { get; set; }

    // Produktgrupper — stiger og stilladser — reminders
    public EmailConfig? ProductCertificateLadderRenewal { get; set; }
    public EmailConfig? ProductCertificateLadderReminder { get; set; }

    // Produktgrupper — dispatched on the day the certificate period ends
    public EmailConfig? ProductCertificateSanitaryToday { get; set; }
    public EmailConfig? ProductCertificateLadderToday { get; set; }
    public EmailConfig? ProductCertificateOtherToday { get; set; }

    // Miljøcertificering
    public EmailConfig? EnvironmentCertificate { get; set; }
    public EmailConfig? EnvironmentCertificateToday { get; set; }

    // CPR
    public EmailConfig? CprCertificate { get; set; }
    public EmailConfig? CprCertificateReminder { get; set; }
    public EmailConfig? CprCertificateToday { get; set; }

    // Internal notifications
    public EmailConfig? TechnicalApprovalInternalRevision { get; set; }
    public EmailConfig? ProductCertificateInternalRevision { get; set; }
    public EmailConfig? CprCertificateInternalRevision { get; set; }
}

/// <summary>
/// Enable defaults to true, so a configured entry that leaves it out is switched on.
/// RevisionChecklistMailOptions.Enable is the reverse and defaults to off. Subject, TemplateId and
/// LeadTimeMonths stay null when they are not given.
/// </summary>
public class EmailConfig
{
    public bool Enable { get; set; } = true;
    public string? Subject { get; set; }
    public string? TemplateId { get; set; }
    public int? LeadTimeMonths { get; set; }
}

public class CcRecipientsConfig
{
    public List<SpecialRecipientConfig> SpecialRecipients { get; set; } = new();
}

/// <summary>
/// Each entry pairs one address with a list of approval type strings, and that list starts empty
/// rather than null.
/// </summary>
public class SpecialRecipientConfig
{
    public string Email { get; set; } = string.Empty;
    public List<string> ApprovalTypes { get; set; } = new();
}

public class PersonEmailTemplates
{
    public PersonEmailConfig? RenewalReminder { get; set; }
    public PersonEmailConfig? ExpiredNotification { get; set; }
    public PersonEmailConfig? MissingInvoiceNotification { get; set; }
    public PersonEmailConfig? MidtermReportingNotification { get; set; }
}

public class PersonEmailConfig
{
    public bool Enable { get; set; } = true;
    public string? Subject { get; set; }
    public string? TemplateId { get; set; }
    public int? LeadTimeMonths { get; set; }
}

public class PersonCcRecipientsConfig
{
    public List<PersonSpecialRecipientConfig> SpecialRecipients { get; set; } = new();
}

/// <summary>
/// Unlike SpecialRecipientConfig, a person-certificate CC entry carries only an address, with no
/// approval type filter.
/// </summary>
public class PersonSpecialRecipientConfig
{
    public string Email { get; set; } = string.Empty;
}
