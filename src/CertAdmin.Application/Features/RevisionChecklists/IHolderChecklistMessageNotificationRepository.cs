/*
 * Contract for holder checklist message notifications: fetch messages created after a cutoff date,
 * and stage notification emails for one message at a time, returning the staged emails.
 */
namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IHolderChecklistMessageNotificationRepository
{
    Task<IReadOnlyList<HolderChecklistMessage>> GetUnnotifiedHolderMessagesAsync(
        DateTime createdAfter,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<RevisionChecklistNotificationEmail>> StageHolderMessageNotificationsAsync(
        HolderChecklistMessage message,
        CancellationToken cancellationToken);
}
