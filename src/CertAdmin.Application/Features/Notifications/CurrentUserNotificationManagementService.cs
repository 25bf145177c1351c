/*
 * Every operation first resolves the caller's scope through UserNotificationScopeFactory and
 * returns any resolver failure unchanged, wrapped in the operation's own result type. It then
 * calls the feed query or read-state repository with that scope. A null scope means there is
 * nothing for this caller: the feed comes back empty, clearing reports zero, and single-item
 * operations return NotFound. The feed and clear operations each come in two forms: a Result form
 * that carries failures, and a plain form that turns any failure into an empty feed or zero.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>Client-facing notification list and read-state operations. Always uses the signed-in employee.</summary>
public sealed class CurrentUserNotificationManagementService(
    ICurrentUserNotificationFeedQuery feedQuery,
    IUserNotificationReadStateRepository readStateRepository,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<UserNotificationFeedDto> GetNotificationsAsync(
        int? limit,
        CancellationToken cancellationToken = default)
    {
        // Any non-success result, including a scope failure, becomes an empty feed here. The
        // reason for the failure is lost, so callers that need it must use
        // GetNotificationsResultAsync.
        var feed = await GetNotificationsResultAsync(limit, cancellationToken);
        return feed is Result<UserNotificationFeedDto>.Succeeded success
            ? success.Value
            : new UserNotificationFeedDto();
    }

    public async Task<Result<UserNotificationFeedDto>> GetNotificationsResultAsync(
        int? limit,
        CancellationToken cancellationToken = default)
    {
        var scopeResult = await UserNotificationScopeFactory.ResolveAsync(
            currentEmployeeResolver,
            cancellationToken);
        if (scopeResult is Result<UserNotificationScopeResolution>.Failed failedScope)
        {
            return new Result<UserNotificationFeedDto>.Failed(failedScope.Failure);
        }

        // Value is read only after the Failed case has returned. Scope may still be null, and that
        // case gets an empty feed instead of a query.
        var scope = scopeResult.Value.Scope;
        var dto = scope is null
            ? new UserNotificationFeedDto()
            : await feedQuery.GetAsync(limit, scope, cancellationToken);

        return Result.Success(dto);
    }

    public async Task<int> ClearReadNotificationsAsync(
        CancellationToken cancellationToken = default)
    {
        var result = await ClearReadNotificationsResultAsync(cancellationToken);
        // A failure and "nothing removed" both come back as 0.
        return result is Result<int>.Succeeded success ? success.Value : 0;
    }

    public async Task<Result<int>> ClearReadNotificationsResultAsync(CancellationToken cancellationToken = default)
    {
        var scopeResult = await UserNotificationScopeFactory.ResolveAsync(
            currentEmployeeResolver,
            cancellationToken);
        if (scopeResult is Result<UserNotificationScopeResolution>.Failed failedScope)
        {
            return new Result<int>.Failed(failedScope.Failure);
        }

        var scope = scopeResult.Value.Scope;
        // The repository's count of removed read entries is passed through as the success value.
        var removed = scope is null
            ? 0
            : await readStateRepository.ClearReadAsync(scope, cancellationToken);

        return Result.Success(removed);
    }

    public async Task<Result<MarkNotificationReadResponseDto>> MarkNotificationReadAsync(
        int notificationId,
        CancellationToken cancellationToken = default)
    {
        var scopeResult = await UserNotificationScopeFactory.ResolveAsync(
            currentEmployeeResolver,
            cancellationToken);
        if (scopeResult is Result<UserNotificationScopeResolution>.Failed failedScope)
        {
            return new Result<MarkNotificationReadResponseDto>.Failed(failedScope.Failure);
        }

        var scope = scopeResult.Value.Scope;
        if (scope is null)
        {
            return Result.NotFound<MarkNotificationReadResponseDto>();
        }

        // A null return becomes NotFound. Any other value is the caller's remaining unread count,
        // sent back to the client so it can refresh its badge.
        var unreadCount = await readStateRepository.MarkReadAsync(notificationId, scope, cancellationToken);
        return unreadCount is null
            ? Result.NotFound<MarkNotificationReadResponseDto>()
            : Result.Success(new MarkNotificationReadResponseDto { UnreadCount = unreadCount.Value });
    }

    public async Task<Result> RemoveReadNotificationAsync(
        int notificationId,
        CancellationToken cancellationToken = default)
    {
        var scopeResult = await UserNotificationScopeFactory.ResolveAsync(
            currentEmployeeResolver,
            cancellationToken);
        if (scopeResult is Result<UserNotificationScopeResolution>.Failed failedScope)
        {
            return new Result.Failed(failedScope.Failure);
        }

        var scope = scopeResult.Value.Scope;
        if (scope is null)
        {
            return Result.NotFound();
        }

        var outcome = await readStateRepository.RemoveReadAsync(notificationId, scope, cancellationToken);
        // Unread maps to Conflict, whose Norwegian message says the notification must be read
        // before it can be removed. Removed maps to success, and every other outcome falls to
        // NotFound.
        return outcome switch
        {
            RemoveReadNotificationOutcome.Removed => Result.Success(),
            RemoveReadNotificationOutcome.Unread => Result.Conflict(
                "Varselet må være lest før det kan fjernes."),
            _ => Result.NotFound(),
        };
    }

    public async Task<Result<MarkNotificationReadResponseDto>> MarkRevisionPortfolioNotificationsReadAsync(
        int approvalId,
        MarkRevisionPortfolioNotificationsReadRequest? request,
        CancellationToken cancellationToken = default)
    {
        // Request validation runs before scope resolution, so a null request or a watermark of 0
        // or below fails without touching the current employee.
        if (request is null || request.ThroughRevisionPortfolioMessageId <= 0)
        {
            return Result.ValidationFailed<MarkNotificationReadResponseDto>("Mangler gyldig notat-vannmerke.");
        }

        var scopeResult = await UserNotificationScopeFactory.ResolveAsync(
            currentEmployeeResolver,
            cancellationToken);
        if (scopeResult is Result<UserNotificationScopeResolution>.Failed failedScope)
        {
            return new Result<MarkNotificationReadResponseDto>.Failed(failedScope.Failure);
        }

        var scope = scopeResult.Value.Scope;
        if (scope is null)
        {
            return Result.NotFound<MarkNotificationReadResponseDto>();
        }

        // The approval id and the positive watermark id go to the repository, and its nullable
        // unread count is mapped the same way as in MarkNotificationReadAsync.
        var unreadCount = await readStateRepository.MarkRevisionPortfolioReadAsync(
            approvalId,
            request.ThroughRevisionPortfolioMessageId,
            scope,
            cancellationToken);

        return unreadCount is null
            ? Result.NotFound<MarkNotificationReadResponseDto>()
            : Result.Success(new MarkNotificationReadResponseDto { UnreadCount = unreadCount.Value });
    }
}
