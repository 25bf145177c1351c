/*
 * Applies create, update and delete rules for projects before handing the write to the repository.
 * The facts service answers the checks: number uniqueness, manager lookup and whether a project
 * can be deleted. A duplicate number is thrown as ProjectNumberConflictException, while a missing
 * project, an invalid manager or a blocked delete comes back as a Result.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.Projects;

public sealed class ProjectMutationService
{
    private readonly IProjectMutationFacts facts;
    private readonly IProjectRepository repository;

    public ProjectMutationService(IProjectMutationFacts facts, IProjectRepository repository)
    {
        this.facts = facts;
        this.repository = repository;
    }

    public async Task<Result<ProjectDto>> CreateProjectAsync(ProjectCreateDto projectDto, CancellationToken cancellationToken)
    {
        // Passing null as the excluded id makes every existing project count as a clash, so the
        // uniqueness check runs before the manager check.
        if (await facts.ProjectNumberExistsAsync(projectDto.Number, null, cancellationToken))
        {
            throw new ProjectNumberConflictException();
        }

        var projectManagerValidation = await ValidateActiveProjectManagerAsync(projectDto.ProjectManagerId, cancellationToken);
        if (projectManagerValidation is not null)
        {
            return Result.ValidationFailed<ProjectDto>(projectManagerValidation);
        }

        return Result.Success(await repository.CreateProjectAsync(projectDto, cancellationToken));
    }

    public async Task<Result<ProjectDto>> UpdateProjectAsync(int id, ProjectUpdateDto projectDto, CancellationToken cancellationToken)
    {
        // Loading the project first means an unknown id returns not-found before any validation or
        // uniqueness query runs.
        var project = await repository.GetProjectForUpdateAsync(id, cancellationToken);
        if (project is null)
        {
            return Result.NotFound<ProjectDto>("Fant ikke prosjekt");
        }

        var projectManagerValidation = await ValidateActiveProjectManagerAsync(projectDto.ProjectManagerId, cancellationToken);
        if (projectManagerValidation is not null)
        {
            return Result.ValidationFailed<ProjectDto>(projectManagerValidation);
        }

        // Uniqueness is checked only when the number changes. Passing id keeps the project from
        // clashing with its own stored number.
        var projectNumberChanged = project.Number != projectDto.Number;
        if (projectNumberChanged && await facts.ProjectNumberExistsAsync(projectDto.Number, id, cancellationToken))
        {
            throw new ProjectNumberConflictException();
        }

        return Result.Success(await repository.UpdateProjectAsync(project, projectDto, cancellationToken));
    }

    public async Task<Result> DeleteProjectAsync(int id, CancellationToken cancellationToken)
    {
        var project = await repository.GetProjectForDeleteAsync(id, cancellationToken);
        if (project is null)
        {
            return Result.NotFound("Fant ikke prosjekt");
        }

        // A project that exists but that the facts service says cannot be deleted gives a conflict
        // result, and nothing is deleted.
        if (!await facts.CanDeleteProjectAsync(id, cancellationToken))
        {
            return Result.Conflict("Prosjekt kan ikke slettes fordi det er knyttet til godkjenninger.");
        }

        await repository.DeleteProjectAsync(project, cancellationToken);
        return Result.Success();
    }

    /// <summary>
    /// Returns null when the input is acceptable, which includes having no manager. Otherwise it
    /// returns the error message to put in the validation result.
    /// </summary>
    private async Task<string?> ValidateActiveProjectManagerAsync(int? projectManagerId, CancellationToken cancellationToken)
    {
        if (!projectManagerId.HasValue)
        {
            return null;
        }

        var projectManager = await facts.GetProjectManagerAsync(projectManagerId.Value, cancellationToken);
        if (projectManager is null)
        {
            return $"Fant ikke prosjektleder med ID {projectManagerId.Value}.";
        }

        // Only an explicit true blocks the manager, so a null or false FormerEmployee passes.
        return projectManager.FormerEmployee == true
            ? "Prosjektleder må være aktiv."
            : null;
    }
}
