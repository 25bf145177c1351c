/*
 * Declares an asynchronous, cancellable sender for one application workflow email message.
 */
namespace CertAdmin.Application.Features.Applications;

public interface IApplicationWorkflowEmailSender
{
    Task SendAsync(ApplicationWorkflowEmailMessage message, CancellationToken cancellationToken = default);
}
