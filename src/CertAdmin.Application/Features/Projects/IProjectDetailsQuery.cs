/*
 * Loads one project's details by id as a ProjectDto.
 */
namespace CertAdmin.Application.Features.Projects;

public interface IProjectDetailsQuery
{
    Task<ProjectDto> GetProjectAsync(int id, CancellationToken cancellationToken);
}
