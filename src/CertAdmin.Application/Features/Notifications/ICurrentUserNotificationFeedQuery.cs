/*
 * Gets the current user's notification feed within a visibility scope. The limit may be null.
 */
namespace CertAdmin.Application.Features.Notifications;

public interface ICurrentUserNotificationFeedQuery
{
    Task<UserNotificationFeedDto> GetAsync(int? limit, UserNotificationVisibilityScope scope, CancellationToken cancellationToken = default);
}
