using CertAdmin.Application.Email;
using CertAdmin.Application.Features.EmailTemplateEditor;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>
/// Finds the template of a mail type: the one managed in the template editor (its SendGrid template and
/// subject) when the type has one, else the configured template id and subject.
/// </summary>
public sealed class NotificationEmailTemplateResolver(
    IEmailTemplateRepository templateRepository,
    ISendgridTemplateClient sendgridTemplateClient)
{
    /// <summary>The subject and template id to send with, or null when the type has no template at all.</summary>
    public async Task<EmailTemplateMessageOptions?> ResolveAsync(
        string mailType,
        string? configuredSubject,
        string? configuredTemplateId,
        CancellationToken cancellationToken)
    {
        if (NotificationEmailTemplateKeys.ToEmailTemplateKey(mailType) is { } key
            && await templateRepository.GetByKeyAsync(key, cancellationToken) is { } mapping
            && await sendgridTemplateClient.GetTemplateVersionAsync(mapping.SendgridTemplateId, mapping.SendgridVersionId, cancellationToken)
                is Result<SendgridTemplateVersion>.Succeeded { Value.Subject: { Length: > 0 } subject })
        {
            return new EmailTemplateMessageOptions(subject, mapping.SendgridTemplateId);
        }

        return string.IsNullOrWhiteSpace(configuredTemplateId)
            ? null
            : new EmailTemplateMessageOptions(configuredSubject ?? string.Empty, configuredTemplateId);
    }
}
