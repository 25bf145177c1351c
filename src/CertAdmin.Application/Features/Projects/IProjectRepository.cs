/*
 * Project persistence. It has separate loads for update and for delete, creates from a
 * ProjectCreateDto, updates a loaded Project from a ProjectUpdateDto, and deletes a loaded
 * Project.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.Projects;

public interface IProjectRepository
{
    Task<Project> GetProjectForUpdateAsync(int id, CancellationToken cancellationToken);

    Task<Project> GetProjectForDeleteAsync(int id, CancellationToken cancellationToken);

    Task<ProjectDto> CreateProjectAsync(ProjectCreateDto projectDto, CancellationToken cancellationToken);

    Task<ProjectDto> UpdateProjectAsync(
        Project project,
        ProjectUpdateDto projectDto,
        CancellationToken cancellationToken);

    Task DeleteProjectAsync(Project project, CancellationToken cancellationToken);
}
