using System.ComponentModel.DataAnnotations;

using CertAdmin.Application.Authentication;

using CertAdmin.Application.Common.Results;

using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>
/// One page of the cross-product-approval in-app activity feed returned to the signed-in user.
/// </summary>
public class UserNotificationFeedDto
{
    /// <summary>Unread rows matching the same resolved scope, regardless of page or filters.</summary>
    public int UnreadCount { get; set; }

    /// <summary>The page of feed items.</summary>
    public List<UserNotificationDto> Items { get; set; } = new();
}

/// <summary>
/// A single in-app activity notification surfaced to the recipient.
/// </summary>
public class UserNotificationDto
{
    /// <summary>Gets the notification id.</summary>
    public int Id { get; set; }

    /// <summary>
    /// Notification family.
    /// </summary>
    public string Type { get; set; } = "";

    /// <summary>Gets the product approval id.</summary>
    public int ProductApprovalId { get; set; }

    /// <summary>Gets the originating revision-portfolio chat message id when <see cref="Type"/> is <c>revision_portfolio</c>; otherwise <see langword="null"/>. This message id is unrelated to <see cref="Id"/>, the notification row id.</summary>
    public int? RevisionPortfolioMessageId { get; set; }

    /// <summary>Gets the originating revision-checklist task-message id when <see cref="Type"/> is <c>revision_checklist_task</c>; otherwise <see langword="null"/>. This task-message id is unrelated to <see cref="Id"/>, the notification row id.</summary>
    public int? RevisionChecklistTaskMessageId { get; set; }

    /// <summary>Gets the approval type code for the portfolio cue.</summary>
    public string ApprovalLabel { get; set; } = "";

    /// <summary>Gets the approval name for the portfolio cue.</summary>
    public string ApprovalName { get; set; } = "";

    /// <summary>Gets the actor display name.</summary>
    public string ActorDisplayName { get; set; } = "";

    /// <summary>Gets the note snippet.</summary>
    public string NoteSnippet { get; set; } = "";

    /// <summary>Gets when the notification was created.</summary>
    public DateTime CreatedAt { get; set; }

    /// <summary>Gets when the notification was read, or null while unread.</summary>
    public DateTime? ReadAt { get; set; }
}

/// <summary>
/// Response returned after marking notifications read.
/// </summary>
public class MarkNotificationReadResponseDto
{
    /// <summary>Gets the recipient's remaining unread count after the mark.</summary>
    public int UnreadCount { get; set; }
}

/// <summary>
/// Request to mark revision-portfolio in-app notifications read through a message id.
/// </summary>
public class MarkRevisionPortfolioNotificationsReadRequest
{
    /// <summary>Gets or sets the inclusive message high-water mark; rows above it remain unread.</summary>
    [Required]
    public int ThroughRevisionPortfolioMessageId { get; set; }
}

/// <summary>
/// Resolves the signed-in user's notification visibility scope.
/// </summary>
internal static class UserNotificationScopeFactory
{
    /// <summary>
    /// Resolves the current signed-in employee into a notification visibility scope.
    /// </summary>
    /// <param name="currentEmployeeResolver">Source of the current employee.</param>
    /// <param name="cancellationToken">The request lifecycle token.</param>
    /// <returns>A successful scope resolution, or the resolver's failure preserved as-is.</returns>
    public static async Task<Result<UserNotificationScopeResolution>> ResolveAsync(
        ICurrentEmployeeResolver currentEmployeeResolver,
        CancellationToken cancellationToken = default)
    {
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        // A resolver failure is passed through unchanged, so its status and payload reach the
        // caller instead of becoming an empty scope.
        if (resolution is Result<CurrentEmployeeResolution>.Failed failedResolution)
        {
            // Result<T>.Failed is a different type for each T, so a new Failed is built for the
            // new value type; only the Failure payload is carried over.
            return new Result<UserNotificationScopeResolution>.Failed(failedResolution.Failure);
        }

        // A successful resolution can still carry a null Employee.
        var currentEmployee = resolution.Value.Employee;
        // No current employee gives success with a null Scope, not a failure, so callers must
        // handle a null Scope themselves. The access is derived from the same employee that
        // supplies EmployeeId.
        return Result.Success(new UserNotificationScopeResolution(currentEmployee is null
            ? null
            : new UserNotificationVisibilityScope(
                currentEmployee.EmployeeId,
                RevisionPortfolioAccess.For(currentEmployee))));
    }
}

/// <summary>
/// Result-boundary resolution of the feed's user notification scope. A null scope means no
/// current employee was resolved.
/// </summary>
internal sealed record UserNotificationScopeResolution(UserNotificationVisibilityScope? Scope);

/// <summary>
/// User notification scope: the current employee and the employee's resolved revision-portfolio access.
/// </summary>
public sealed record UserNotificationVisibilityScope(
    int EmployeeId,
    RevisionPortfolioAccess RevisionPortfolioAccess);
