namespace CertAdmin.Application.Email;

/// <summary>
/// A template mail to send: the subject, the provider's template id, the template's data and the copies.
/// </summary>
public sealed class EmailTemplateMessageOptions(string subject, string templateId)
{
    public string Subject { get; } = subject;

    public string TemplateId { get; } = templateId;

    public Dictionary<string, string> Data { get; init; } = [];

    /// <summary>Who gets a copy.</summary>
    public IReadOnlyList<string> CcMails { get; init; } = [];
}
