using CertAdmin.Application.Authentication;

namespace CertAdmin.Application.Features.Dashboard;

/// <summary>
/// Provides the minimal permission-scoped data the revision dashboard workspaces need for both
/// their summaries and detailed lists. This intentionally exposes separate queue rows and targeted
/// task rows so callers can compute existing counts without the monolithic project-leader response.
/// </summary>
public interface IProjectLeaderRevisionListQuery
{
    /// <summary>
    /// Call this first. Only checklist IDs taken from these rows are authorized input to
    /// GetChecklistTasksAsync. The role argument chooses which assignment the rows are filtered by.
    /// </summary>
    Task<List<RevisionRow>> GetAssignedRevisionRowsAsync(
        DateTime now,
        CurrentEmployeeContext userContext,
        ProjectLeaderRevisionAssignmentRole assignmentRole,
        CancellationToken cancellationToken);

    /// <summary>
    /// Loads detailed checklist task rows only for the revision checklist IDs already authorized by
    /// <see cref="GetAssignedRevisionRowsAsync"/>.
    /// </summary>
    Task<Dictionary<int, List<RevisionChecklistTaskRow>>> GetChecklistTasksAsync(
        IReadOnlyCollection<int> revisionChecklistIds,
        CancellationToken cancellationToken);
}
