/*
 * Holds the type key for template-email outbox messages as a const, so its value is compiled into
 * each place that references it.
 */
namespace CertAdmin.Application.Common.Outbox;

public static class OutboxMessageTypes
{
    public const string TemplateEmail = "template-email";
}
