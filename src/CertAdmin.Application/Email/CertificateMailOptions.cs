namespace CertAdmin.Application.Email;

/// <summary>
/// Nested sections start as empty objects, so a section missing from configuration leaves defaults
/// here instead of null.
/// </summary>
public class CertificateMailOptions
{
    public string SenderMail { get; set; } = string.Empty;
    public EmailTemplates Templates { get; set; } = new();
    public CcRecipientsConfig CcRecipients { get; set; } = new();
    /// <summary>
    /// Two separate root-group id lists. Both are empty by default, never null.
    /// </summary>
    public ProductGroupScheduleOptions ProductGroupSchedules { get; set; } = new();

    /// <summary>Maps an <c>InternalNotice</c> event type to its internal recipient(s).</summary>
    public Dictionary<string, string> InternalNoticeRecipients { get; set; } = new();
}

public class ProductGroupScheduleOptions
{
    public List<int> SanitaryRootGroupIds { get; set; } = new();
    public List<int> LadderScaffoldRootGroupIds { get; set; } = new();
}

public class PersonCertificateMailOptions
{
    public string SenderMail { get; set; } = string.Empty;
    public PersonEmailTemplates Templates { get; set; } = new();
    public PersonCcRecipientsConfig CcRecipients { get; set; } = new();

    /// <summary>
    /// Empty by default. Nothing in this type requires a value.
    /// </summary>
    public string ArchiveBccRecipient { get; set; } = string.Empty;
}

public class MailSharedOptions
{
    // Deliberately nullable. "LogOnly", "Override" and "Live" are modes; when nothing
    // is configured, MailDeliveryPolicy falls back to LogOnly.
    public string? Delivery { get; set; }
    public string SenderName { get; set; } = string.Empty;
    /// <summary>
    /// Empty by default. Unlike OverrideRecipientMails, this list is not filtered by
    /// MailDeliveryPolicy.
    /// </summary>
    public List<string> InternalRecipients { get; set; } = new();

    /// <summary>
    /// Where <see cref="MailDeliveryMode.Override"/> delivers instead. Ignored in the other
    /// modes; refused when empty while the mode is <c>Override</c>.
    /// </summary>
    public List<string> OverrideRecipientMails { get; set; } = new();
}
