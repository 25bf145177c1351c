/*
 * Declares publishing an approval update event that is identified only by its integer approval id.
 */
namespace CertAdmin.Application.Common.Messaging;

public interface IApprovalUpdateEventPublisher
{
    Task PublishApprovalUpdateEventAsync(
        int approvalId,
        CancellationToken cancellationToken = default);
}
