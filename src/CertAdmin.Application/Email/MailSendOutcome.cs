/*
 * Send result with two outcomes; Sent is zero, so an unset value reads as Sent.
 */
namespace CertAdmin.Application.Email;

public enum MailSendOutcome
{
    Sent,
    Suppressed
}
