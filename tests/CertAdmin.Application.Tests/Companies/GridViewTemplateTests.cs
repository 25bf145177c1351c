/*
 * Checks the grid view template read and mutation services through the application's real service
 * wiring, with four NSubstitute ports standing in for queries, storage, existence checks and the
 * signed-in employee. The constructor signs in employee 9 with scope value 4, and each test sets
 * up port returns, resolves a service and asserts on the Result variant it returns. The
 * substitutes are fields, so setups made before or after resolving reach the same instance the
 * service holds. These tests cover key trimming, name clashes, sharing rules, ownership checks on
 * update and delete, and bulk deletion per grid.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.GridViewTemplates;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.Companies;

public class GridViewTemplateTests
{
    /// <summary>
    /// Registered as singletons, so the resolved service gets these exact instances; xUnit builds a
    /// new class instance for each test, so setups never carry over between tests.
    /// </summary>
    private readonly IGridViewTemplateListQuery listQuery = Substitute.For<IGridViewTemplateListQuery>();
    private readonly IGridViewTemplateRepository repository = Substitute.For<IGridViewTemplateRepository>();
    private readonly IGridViewTemplateMutationFacts facts = Substitute.For<IGridViewTemplateMutationFacts>();
    private readonly ICurrentEmployeeResolver resolver = Substitute.For<ICurrentEmployeeResolver>();

    /// <summary>
    /// The 9 and 4 given here come back as the visibility scope in the list test and as the
    /// employee number the repository and facts receive.
    /// </summary>
    public GridViewTemplateTests() => SignedIn("Prosjektleder");

    /// <summary>
    /// Ports are added after AddApplication, so these substitutes supply the interfaces the
    /// application services depend on.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(listQuery).AddSingleton(repository).AddSingleton(facts).AddSingleton(resolver));

    /// <summary>
    /// Matches any cancellation token and replaces the earlier setup, so calling it again mid-test
    /// changes the roles for later calls.
    /// </summary>
    private void SignedIn(params string[] roles) =>
        resolver.ResolveCurrentEmployeeResultAsync(Arg.Any<CancellationToken>())
            .Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(9, roles, 4))));

    /// <summary>
    /// The key carries spaces on both sides, so every port setup below that expects "projects" also
    /// checks that the service trims it.
    /// </summary>
    private static GridViewTemplateSaveDto Save(GridViewTemplateVisibilityDto visibility = GridViewTemplateVisibilityDto.Private) =>
        new() { StorageKey = " projects ", Name = "Mine", PayloadJson = "{}", Visibility = visibility };

    [Fact]
    public async Task The_list_is_asked_for_the_trimmed_grid_with_the_employees_scope()
    {
        // Only the exact scope and trimmed key match this setup, so the single-item result shows
        // the service passed both on correctly.
        listQuery.GetTemplatesAsync(new GridViewTemplateVisibilityScope(9, 4), "projects").Returns([new GridViewTemplateDto()]);
        var service = Resolve<GridViewTemplateReadService>();

        Assert.Single(Assert.IsType<Result<List<GridViewTemplateDto>>.Succeeded>(await service.GetTemplatesAsync(" projects ", default)).Value);
        // A key made only of whitespace fails with this detail.
        Assert.Equal("Storage key er påkrevd.", ((Result<List<GridViewTemplateDto>>.Failed)await service.GetTemplatesAsync("  ", default)).Failure.Detail);
    }

    [Fact]
    public async Task Create_saves_a_checked_view_and_refuses_a_name_the_employee_already_uses()
    {
        // The predicate accepts only the trimmed key, so an untrimmed key would make the create
        // return no DTO.
        repository.CreateTemplateAsync(Arg.Is<GridViewTemplateMutationData>(d => d.StorageKey == "projects" && d.Name == "Mine"), 9)
            .Returns(new GridViewTemplateDto { Id = 1 });
        var service = Resolve<GridViewTemplateMutationService>();

        Assert.IsType<Result<GridViewTemplateDto>.Succeeded>(await service.CreateTemplateAsync(Save(), default));
        // Unset, the bool check returns false and the first create succeeds; after this setup the
        // same request gets a conflict. The null last argument means no template is excluded from
        // the name check on create.
        facts.TemplateNameExistsAsync(9, "projects", "Mine", null).Returns(true);
        Assert.IsType<ResultFailure.ConflictFailure>(((Result<GridViewTemplateDto>.Failed)await service.CreateTemplateAsync(Save(), default)).Failure);
    }

    [Fact]
    public async Task Sharing_needs_the_right_role_and_known_colleagues()
    {
        // No e-mail resolves to an active employee, so every shared address counts as unknown.
        facts.GetActiveEmployeesByNormalizedEmailAsync(Arg.Any<IReadOnlyCollection<string>>()).Returns([]);
        var service = Resolve<GridViewTemplateMutationService>();

        // Public visibility is refused for the "Prosjektleder" role with an Unauthorized failure.
        var publicView = (Result<GridViewTemplateDto>.Failed)await service.CreateTemplateAsync(Save(GridViewTemplateVisibilityDto.Public), default);
        var shared = Save(GridViewTemplateVisibilityDto.Shared);
        shared.SharedWithEmployeeEmails = ["Ukjent@Sintef.no"];
        var unknownColleague = (Result<GridViewTemplateDto>.Failed)await service.CreateTemplateAsync(shared, default);

        Assert.IsType<ResultFailure.UnauthorizedFailure>(publicView.Failure);
        // The detail lists the address in lower case, so the lookup and the message use the
        // normalized e-mail.
        Assert.Equal("Finner ikke aktive ansatte for e-post: ukjent@sintef.no.", unknownColleague.Failure.Detail);
        // Neither refused request reaches the repository.
        await repository.DidNotReceiveWithAnyArgs().CreateTemplateAsync(default!, default);
    }

    [Fact]
    public async Task Update_and_delete_touch_only_the_employees_own_views()
    {
        // Template 1 belongs to the signed-in employee 9, template 2 to employee 10, and template
        // 3 has no setup, so no ownership is found for it.
        facts.GetTemplateOwnershipAsync(1).Returns(new GridViewTemplateOwnership(9));
        facts.GetTemplateOwnershipAsync(2).Returns(new GridViewTemplateOwnership(10));
        repository.DeleteTemplateAsync(1).Returns(true);
        var service = Resolve<GridViewTemplateMutationService>();

        Assert.IsType<Result<GridViewTemplateDto>.Succeeded>(await service.UpdateTemplateAsync(1, Save(), default));
        Assert.IsType<ResultFailure.ForbiddenFailure>(((Result<GridViewTemplateDto>.Failed)await service.UpdateTemplateAsync(2, Save(), default)).Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result<GridViewTemplateDto>.Failed)await service.UpdateTemplateAsync(3, Save(), default)).Failure);
        Assert.IsType<Result.Succeeded>(await service.DeleteTemplateAsync(1, default));
        Assert.IsType<ResultFailure.ForbiddenFailure>(((Result.Failed)await service.DeleteTemplateAsync(2, default)).Failure);
        // Exactly one name check ran, and it passed id 1 so the template's own current name is not
        // a clash; the forbidden and missing updates stopped before this check.
        await facts.Received(1).TemplateNameExistsAsync(9, "projects", "Mine", 1);
        await repository.DidNotReceive().DeleteTemplateAsync(2);
    }

    [Fact]
    public async Task Delete_all_removes_the_employees_views_of_one_grid()
    {
        repository.DeleteTemplatesByStorageKeyAsync(9, "projects").Returns(3);

        // The trailing space is trimmed before the repository call, and the count the repository
        // returns becomes the result value.
        Assert.Equal(3, Assert.IsType<Result<int>.Succeeded>(await Resolve<GridViewTemplateMutationService>().DeleteTemplatesByStorageKeyAsync("projects ", default)).Value);
    }
}
