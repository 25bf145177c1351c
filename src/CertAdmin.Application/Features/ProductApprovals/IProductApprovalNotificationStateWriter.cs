/*
 * Writes one renewal-sent timestamp onto a set of approval ids and returns an int result.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public interface IProductApprovalNotificationStateWriter
{
    Task<int> SetRenewalSentDatesAsync(
        IReadOnlyCollection<int> ids,
        DateTime sentAt,
        CancellationToken cancellationToken = default);
}
