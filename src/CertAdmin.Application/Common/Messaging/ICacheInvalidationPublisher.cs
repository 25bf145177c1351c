/*
 * Declares a single asynchronous publish call with no payload; its cancellation token is required,
 * not optional.
 */
namespace CertAdmin.Application.Common.Messaging;

public interface ICacheInvalidationPublisher
{
    Task PublishAllChangedAsync(CancellationToken cancellationToken);
}
