/*
 * Declares staging template-email payloads synchronously and then persisting the staged entries
 * through a separate asynchronous save.
 */
namespace CertAdmin.Application.Common.Outbox;

public interface IOutboxWriter
{
    void EnqueueTemplateEmail(OutboxTemplateEmailPayload email);

    Task SaveStagedAsync(CancellationToken cancellationToken = default);
}
