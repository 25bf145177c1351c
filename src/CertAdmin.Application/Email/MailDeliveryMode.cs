/*
 * Three delivery modes with implicit values; LogOnly is zero, so an unset value reads as LogOnly.
 */
namespace CertAdmin.Application.Email;

public enum MailDeliveryMode
{
    LogOnly,
    Override,
    Live
}
