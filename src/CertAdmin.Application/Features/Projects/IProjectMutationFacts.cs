/*
 * Facts that project changes need: whether a number is taken (optionally leaving out one project
 * id), the project manager for an id, and whether a project can be deleted.
 */
namespace CertAdmin.Application.Features.Projects;

public interface IProjectMutationFacts
{
    Task<bool> ProjectNumberExistsAsync(string number, int? excludedProjectId,
        CancellationToken cancellationToken);

    Task<ProjectManagerFact> GetProjectManagerAsync(int projectManagerId,
        CancellationToken cancellationToken);

    Task<bool> CanDeleteProjectAsync(int projectId, CancellationToken cancellationToken);
}
