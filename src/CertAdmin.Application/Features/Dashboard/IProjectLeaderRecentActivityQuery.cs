/*
 * Declares the activity contexts and revision assignment roles for a project leader's recent
 * activity, plus the query that returns activity rows for the current employee context.
 */
using System.Text.Json.Serialization;
using CertAdmin.Application.Authentication;

namespace CertAdmin.Application.Features.Dashboard;

public enum ProjectLeaderRecentActivityContext
{
    FiveYearRevision,
    ControlProject,
    Preparation
}

/// <summary>
/// Serialized to JSON by member name, so renaming a member changes the wire format. The context
/// enum above has no such attribute.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProjectLeaderRevisionAssignmentRole
{
    FiveYearProjectLeader,
    QualityAssurer
}

public interface IProjectLeaderRecentActivityQuery
{
    Task<List<ProjectLeaderRecentActivityRow>> GetRecentActivityAsync(
        CurrentEmployeeContext userContext,
        CancellationToken cancellationToken);
}
