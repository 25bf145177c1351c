/*
 * Fetches one project by id through the details query and wraps it in a Result. A null from the
 * query becomes a not-found result with no message instead of an exception.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Projects;

public sealed class ProjectDetailsService
{
    private readonly IProjectDetailsQuery detailsQuery;

    public ProjectDetailsService(IProjectDetailsQuery detailsQuery)
    {
        this.detailsQuery = detailsQuery;
    }

    public async Task<Result<ProjectDto>> GetProjectAsync(int id, CancellationToken cancellationToken)
    {
        var project = await detailsQuery.GetProjectAsync(id, cancellationToken);
        return project is null
            ? Result.NotFound<ProjectDto>()
            : Result.Success(project);
    }
}
