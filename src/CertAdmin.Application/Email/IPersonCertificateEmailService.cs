/*
 * Has the same two member signatures as IEmailService but is a separate type; the members are
 * declared here rather than inherited, so a change to one interface does not reach the other.
 */
namespace CertAdmin.Application.Email;

public interface IPersonCertificateEmailService
{
    Task<MailSendOutcome> SendTemplateMailAsync(
        string toMail,
        string toName,
        EmailTemplateMessageOptions messageOptions,
        bool bypassDeliveryOverride = false,
        CancellationToken cancellationToken = default);

    Task<bool> ValidateProviderAsync(CancellationToken cancellationToken = default);
}
