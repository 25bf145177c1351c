/*
 * Project list reads. It offers a simple search by text and numeric project type, a paged query,
 * and a CSV export as bytes built from the same page parameters. The enums give the JSON names for
 * filter fields, sort fields and list types.
 */
using System.Text.Json.Serialization;
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.Projects;

public interface IProjectListQuery
{
    Task<List<ProjectListDto>> GetProjectsAsync(string search, int projectType,
        CancellationToken cancellationToken);

    Task<ProjectListPageResultDto> GetProjectsPageAsync(
        ProjectListPageParams parameters,
        CancellationToken cancellationToken = default);

    Task<byte[]> ExportProjectsCsvAsync(
        ProjectListPageParams parameters,
        CancellationToken cancellationToken = default);
}

/// <summary>
/// Filter and sort fields list the same seven members in the same order, so any filterable column
/// can also be sorted.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProjectListFilterField
{
    Number,
    Name,
    Comment,
    ProjectManagerName,
    ControlFee,
    ControlProjectApprovals,
    InitialProjectApprovals
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProjectListSortField
{
    Number,
    Name,
    Comment,
    ProjectManagerName,
    ControlFee,
    ControlProjectApprovals,
    InitialProjectApprovals
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProjectListType
{
    All,
    Initial,
    Control
}
