/*
 * Unit tests for the project services, resolved through `Composition` with NSubstitute fakes for
 * the details query, relationship query, mutation facts and repository. Each test stubs only the
 * calls it needs. Any call left unstubbed gets NSubstitute's default reply, and several not-found,
 * conflict and unknown-manager cases rely on that default. Each test builds its own class
 * instance, so the shared fields start clean every time.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.Projects;
using CertAdmin.Domain.Model;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.Projects;

public class ProjectTests
{
    private readonly IProjectDetailsQuery detailsQuery = Substitute.For<IProjectDetailsQuery>();
    private readonly IProjectApprovalRelationshipQuery relationshipQuery = Substitute.For<IProjectApprovalRelationshipQuery>();
    private readonly IProjectMutationFacts facts = Substitute.For<IProjectMutationFacts>();
    private readonly IProjectRepository repository = Substitute.For<IProjectRepository>();

    /// <summary>
    /// Each call builds a fresh service from the composition and registers the four field
    /// substitutes as singletons. Stubs set before or after `Resolve` therefore reach the same
    /// objects.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(detailsQuery)
        .AddSingleton(relationshipQuery)
        .AddSingleton(facts)
        .AddSingleton(repository));

    [Fact]
    public async Task Get_returns_the_project_or_not_found()
    {
        // Only id 5 is stubbed. The lookup for id 6 falls through to the substitute's default and
        // must come back as a failure.
        detailsQuery.GetProjectAsync(5, Arg.Any<CancellationToken>()).Returns(new ProjectDto { Id = 5, Number = "P-5" });
        var service = Resolve<ProjectDetailsService>();

        var found = Assert.IsType<Result<ProjectDto>.Succeeded>(await service.GetProjectAsync(5, default));
        Assert.Equal("P-5", found.Value.Number);
        Assert.IsType<Result<ProjectDto>.Failed>(await service.GetProjectAsync(6, default));
    }

    [Fact]
    public async Task Approval_pages_carry_the_page_count_rounded_up()
    {
        // Two items on page 2, out of 21 in total, at a page size of 10.
        List<ProductApprovalForProjectDto> items = [new(), new()];
        relationshipQuery.GetProductApprovalsForProjectPageAsync(1, "control", 2, 10, Arg.Any<CancellationToken>())
            .Returns(new ProjectApprovalRelationshipPageData(items, 21));
        relationshipQuery.GetInitialProjectApprovalsPageAsync(1, 1, 10, Arg.Any<CancellationToken>())
            .Returns(new ProjectApprovalRelationshipPageData([], 0));
        var service = Resolve<ProjectApprovalRelationshipService>();

        var page = await service.GetProductApprovalsForProjectPageAsync(1, "control", 2, 10, default);
        var initial = await service.GetInitialProjectApprovalsPageAsync(1, 1, 10, default);

        // The third value is the page count, rounded up: 21 items / 10 per page = 2.1, which gives
        // 3 pages. The fourth value is the requested page, 2.
        Assert.Equal(new ProjectPagedLookupPage<ProductApprovalForProjectDto>(items, 21, 3, 2), page);
        // With zero items there are zero pages, not one.
        Assert.Equal(0, initial.TotalPages);
    }

    [Fact]
    public async Task Create_checks_the_number_among_all_projects_and_saves()
    {
        var dto = new ProjectCreateDto { Number = "P-1", ProjectManagerId = 4 };
        // A manager fact built with `false` lets creation go ahead. The refuse test shows that
        // `true` yields the must-be-active failure.
        facts.GetProjectManagerAsync(4, Arg.Any<CancellationToken>()).Returns(new ProjectManagerFact(false));
        repository.CreateProjectAsync(dto, Arg.Any<CancellationToken>()).Returns(new ProjectDto { Id = 9 });

        var result = await Resolve<ProjectMutationService>().CreateProjectAsync(dto, default);

        Assert.Equal(9, Assert.IsType<Result<ProjectDto>.Succeeded>(result).Value.Id);
        // A null exclude id means the number is compared against every project, because a new
        // project has no id to skip yet.
        await facts.Received(1).ProjectNumberExistsAsync("P-1", null, Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task Create_refuses_a_taken_number_and_an_unknown_or_former_manager()
    {
        var service = Resolve<ProjectMutationService>();
        // The conflict for a taken number comes as a thrown `ProjectNumberConflictException`, not
        // as a failed result.
        facts.ProjectNumberExistsAsync("TATT", null, Arg.Any<CancellationToken>()).Returns(true);
        facts.GetProjectManagerAsync(2, Arg.Any<CancellationToken>()).Returns(new ProjectManagerFact(true));

        // This dto's manager id is not stubbed, yet the call throws. So the number check must run
        // before the manager lookup.
        await Assert.ThrowsAsync<ProjectNumberConflictException>(() =>
            service.CreateProjectAsync(new ProjectCreateDto { Number = "TATT" }, default));
        // Manager 1 is not stubbed, so it counts as unknown.
        var unknown = await service.CreateProjectAsync(new ProjectCreateDto { Number = "P", ProjectManagerId = 1 }, default);
        var former = await service.CreateProjectAsync(new ProjectCreateDto { Number = "P", ProjectManagerId = 2 }, default);

        // Both refusals are plain failed results, each carrying its own detail text.
        Assert.Equal("Fant ikke prosjektleder med ID 1.", Assert.IsType<Result<ProjectDto>.Failed>(unknown).Failure.Detail);
        Assert.Equal("Prosjektleder må være aktiv.", Assert.IsType<Result<ProjectDto>.Failed>(former).Failure.Detail);
        // None of the three refused creations may reach the repository.
        await repository.DidNotReceiveWithAnyArgs().CreateProjectAsync(default!, default);
    }

    [Fact]
    public async Task Update_checks_a_changed_number_against_the_other_projects_only()
    {
        var project = new Project { Id = 3, Number = "P-3" };
        repository.GetProjectForUpdateAsync(3, Arg.Any<CancellationToken>()).Returns(project);
        // A stub for a number only answers when project 3 itself is excluded, which is how the
        // update compares against the other projects only.
        facts.ProjectNumberExistsAsync("P-4", 3, Arg.Any<CancellationToken>()).Returns(true);
        var same = new ProjectUpdateDto { Number = "P-3" };
        repository.UpdateProjectAsync(project, same, Arg.Any<CancellationToken>()).Returns(new ProjectDto { Id = 3 });
        var service = Resolve<ProjectMutationService>();

        // The number is unchanged, so the service must skip the existence check entirely. The next
        // line asserts exactly that.
        Assert.IsType<Result<ProjectDto>.Succeeded>(await service.UpdateProjectAsync(3, same, default));
        await facts.DidNotReceiveWithAnyArgs().ProjectNumberExistsAsync(default!, default, default);
        await Assert.ThrowsAsync<ProjectNumberConflictException>(() =>
            service.UpdateProjectAsync(3, new ProjectUpdateDto { Number = "P-4" }, default));
        // Project 8 has no update entity stubbed, so it fails instead of throwing.
        Assert.IsType<Result<ProjectDto>.Failed>(await service.UpdateProjectAsync(8, same, default));
    }

    [Fact]
    public async Task Delete_removes_an_unlinked_project_and_refuses_an_unknown_or_linked_one()
    {
        var free = new Project { Id = 1 };
        repository.GetProjectForDeleteAsync(1, Arg.Any<CancellationToken>()).Returns(free);
        // Project 2 exists, but `CanDeleteProjectAsync(2)` is not stubbed and so returns false.
        // That makes it the linked case, which must give a conflict.
        repository.GetProjectForDeleteAsync(2, Arg.Any<CancellationToken>()).Returns(new Project { Id = 2 });
        facts.CanDeleteProjectAsync(1, Arg.Any<CancellationToken>()).Returns(true);
        var service = Resolve<ProjectMutationService>();

        Assert.IsType<Result.Succeeded>(await service.DeleteProjectAsync(1, default));
        var linked = Assert.IsType<Result.Failed>(await service.DeleteProjectAsync(2, default));
        // Project 3 has no delete entity at all, which gives a not-found failure rather than a
        // conflict.
        var unknown = Assert.IsType<Result.Failed>(await service.DeleteProjectAsync(3, default));

        Assert.IsType<ResultFailure.ConflictFailure>(linked.Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(unknown.Failure);
        // Only the deletable project reaches the repository's delete call.
        await repository.Received(1).DeleteProjectAsync(free, Arg.Any<CancellationToken>());
    }
}
