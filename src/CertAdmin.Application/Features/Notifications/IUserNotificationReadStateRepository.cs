/*
 * Read-state changes for user notifications, each limited by a visibility scope. One call marks a
 * notification read, and one removes a read notification with a three-way outcome. The others
 * clear read notifications and mark a revision portfolio read up to a message id.
 */
namespace CertAdmin.Application.Features.Notifications;

public enum RemoveReadNotificationOutcome
{
    NotFound,
    Unread,
    Removed
}

public interface IUserNotificationReadStateRepository
{
    Task<int?> MarkReadAsync(
        int notificationId,
        UserNotificationVisibilityScope scope,
        CancellationToken cancellationToken = default);

    Task<RemoveReadNotificationOutcome> RemoveReadAsync(
        int notificationId,
        UserNotificationVisibilityScope scope,
        CancellationToken cancellationToken = default);

    Task<int> ClearReadAsync(
        UserNotificationVisibilityScope scope,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// One call covers one approval's revision portfolio messages through the given message id. It
    /// returns a nullable int.
    /// </summary>
    Task<int?> MarkRevisionPortfolioReadAsync(
        int approvalId,
        int throughRevisionPortfolioMessageId,
        UserNotificationVisibilityScope scope,
        CancellationToken cancellationToken = default);
}
