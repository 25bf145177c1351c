/*
 * Bundles an application's recipient details, link and PDF summary into one message, and declares
 * an asynchronous contract for emailing it.
 */
namespace CertAdmin.Application.Features.Applications;

public sealed record ApplicationForwardingMessage(
    Guid ApplicationId,
    string SubmissionNumber,
    string RecipientName,
    string RecipientEmail,
    string ApplicationUrl,
    byte[] SummaryPdf);

public interface IApplicationForwardingEmailSender
{
    Task SendAsync(ApplicationForwardingMessage message, CancellationToken cancellationToken = default);
}
