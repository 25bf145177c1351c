namespace CertAdmin.Application.Common.Outbox;

/// <summary>
/// A template e-mail staged in the outbox: the recipient, the copies, the sender, the template and its data.
/// </summary>
public sealed record OutboxTemplateEmailPayload(
    string ToMail,
    string ToName,
    string Subject,
    string TemplateId,
    IReadOnlyDictionary<string, string> Data,
    IReadOnlyList<string> CcMails,
    string? FromMail);
