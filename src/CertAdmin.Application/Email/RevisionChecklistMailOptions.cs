namespace CertAdmin.Application.Email;

/// <summary>
/// Configuration for emails that carry a caseworker's revision checklist to whoever
/// must act on it.
/// </summary>
public class RevisionChecklistMailOptions
{
    /// <summary>
    /// Whether revision checklist mails are sent at all.
    /// </summary>
    /// <remarks>
    /// Defaults to off and only an explicit <c>true</c> in configuration turns it on.
    /// </remarks>
    public bool Enable { get; set; }

    /// <summary>
    /// Empty by default. This class does not validate it.
    /// </summary>
    public string SenderMail { get; set; } = string.Empty;

    /// <summary>
    /// The notification sent when a submitted set of attachments needs a revision.
    /// </summary>
    public EmailConfig Template { get; set; } = new();

    /// <summary>
    /// The reminder sent when the submitter has not re-submitted within the configured
    /// lead time.
    /// </summary>
    public EmailConfig ReminderTemplate { get; set; } = new()
    {
        Subject = string.Empty,
        TemplateId = string.Empty,
    };
}
