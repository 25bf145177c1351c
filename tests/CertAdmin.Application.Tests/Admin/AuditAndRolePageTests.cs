/*
 * Tests the audit event feed service and the role page settings service against NSubstitute
 * substitutes. Each service is resolved through Composition with the test's substitutes registered
 * as singletons. xUnit builds a new class instance per test, so the store and resolver stubs start
 * empty in each test. The tests cover passing filters to the audit query, reading and replacing
 * role page settings with validation and catalog ordering, and working out which pages the
 * signed-in employee may open.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.AuditEvents;
using CertAdmin.Application.Features.RolePageSettings;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.Admin;

public class AuditAndRolePageTests
{
    private readonly IRolePageSettingsStore store = Substitute.For<IRolePageSettingsStore>();
    private readonly ICurrentEmployeeResolver resolver = Substitute.For<ICurrentEmployeeResolver>();

    /// <summary>
    /// Calls Composition.Resolve on every access with the same store and resolver instances, so
    /// stubs set earlier in a test are what the service reads.
    /// </summary>
    private RolePageSettingsService RolePages => Composition.Resolve<RolePageSettingsService>(services => services
        .AddSingleton(store)
        .AddSingleton(resolver));

    /// <summary>
    /// Stubs a successful resolution for employee 1 with the given roles and a null third context
    /// value.
    /// </summary>
    private void SignedIn(params string[] roles) =>
        resolver.ResolveCurrentEmployeeResultAsync(Arg.Any<CancellationToken>())
            .Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(1, roles, null))));

    [Fact]
    public async Task The_audit_feed_passes_the_filter_on_and_numbers_the_page()
    {
        var query = Substitute.For<IAuditEventListQuery>();
        var from = new DateTime(2026, 1, 1);
        // Matches the exact argument list the service must forward: entity type, action and from
        // date as given, other filters null, page 0, size 20 and fetchAll false. The stub does not
        // match if the service changes any argument.
        query.GetAuditEventsAsync("Project", null, "Update", null, from, null, null, 0, 20, false, Arg.Any<CancellationToken>())
            .Returns(new AuditEventQueryPage([new AuditEventDto()], 41, 3));
        // Named arguments leave every other parameter at its default value in the matcher. This
        // stub answers a fetch-all request for page 3.
        query.GetAuditEventsAsync(fetchAll: true, page: 3, cancellationToken: Arg.Any<CancellationToken>())
            .Returns(new AuditEventQueryPage([], 0, 1));
        var service = Composition.Resolve<AuditEventFeedService>(services => services.AddSingleton(query));

        var page = await service.GetAuditEventsAsync("Project", action: "Update", fromDate: from, page: 0, pageSize: 20);
        var all = await service.GetAuditEventsAsync(page: 3, fetchAll: true);

        // The requested page 0 is expected back as current page 1, with the count and page total
        // taken from the query.
        Assert.Equal((1, 41, 3, 1), (page.Events.Count, page.TotalCount, page.TotalPages, page.CurrentPage));
        // With fetchAll, the current page is expected to be 1 even though page 3 was asked for.
        Assert.Equal(1, all.CurrentPage);
    }

    [Fact]
    public async Task Settings_are_read_from_the_store()
    {
        // The role name is expected to pass through from the store unchanged.
        store.GetAllAsync(Arg.Any<CancellationToken>()).Returns([new RolePageSettingsDto { Role = "Prosjektleder" }]);

        Assert.Equal("Prosjektleder", Assert.Single(await RolePages.GetSettingsAsync(default)).Role);
    }

    [Fact]
    public async Task Replacing_settings_keeps_known_pages_in_catalog_order()
    {
        // The update holds Prosjektleder, Forskningsleder and Personsertifisering once each. The
        // first role is in lowercase and its pages are out of catalog order.
        var update = new RolePageSettingsUpdateDto
        {
            Roles =
            [
                new() { Role = "prosjektleder", AllowedPageIds = [RolePageCatalog.Projects, RolePageCatalog.FollowUps, RolePageCatalog.ProductApprovalsAll] },
                new() { Role = "Forskningsleder", AllowedPageIds = [] },
                new() { Role = "Personsertifisering", AllowedPageIds = [RolePageCatalog.PersonApprovalsAll] },
            ]
        };
        IReadOnlyList<RolePageSettingsDto>? saved = null;
        // Arg.Do captures the list handed to the store so that the normalised roles can be checked
        // after the call.
        store.ReplaceAllAsync(Arg.Do<IReadOnlyList<RolePageSettingsDto>>(s => saved = s), Arg.Any<CancellationToken>()).Returns([]);

        Assert.IsType<Result<List<RolePageSettingsDto>>.Succeeded>(await RolePages.UpdateSettingsAsync(update, default));
        // The lowercase role name is expected to be stored in its canonical casing.
        Assert.Equal("Prosjektleder", saved![0].Role);
        // The pages are expected to be reordered with ProductApprovalsAll ahead of Projects and
        // FollowUps.
        Assert.Equal([RolePageCatalog.ProductApprovalsAll, RolePageCatalog.Projects, RolePageCatalog.FollowUps], saved[0].AllowedPageIds);
    }

    [Theory]
    [InlineData("Prosjektleder", "Prosjektleder", "projects")]
    [InlineData("Prosjektleder", "Administrator", "projects")]
    [InlineData("Prosjektleder", "Forskningsleder", "ukjent-side")]
    public async Task Replacing_settings_needs_each_configurable_role_once_and_known_pages(string first, string second, string page)
    {
        // Each case breaks one rule: a role listed twice, Administrator in place of a configurable
        // role, or a page id the catalog does not know.
        var update = new RolePageSettingsUpdateDto
        {
            Roles =
            [
                new() { Role = first, AllowedPageIds = [] },
                new() { Role = second, AllowedPageIds = [page] },
                new() { Role = "Personsertifisering", AllowedPageIds = [] },
            ]
        };

        Assert.IsType<Result<List<RolePageSettingsDto>>.Failed>(await RolePages.UpdateSettingsAsync(update, default));
        // A rejected update must not reach the store at all.
        await store.DidNotReceiveWithAnyArgs().ReplaceAllAsync(default!, default);
    }

    [Fact]
    public async Task Current_access_joins_the_pages_of_the_employees_configurable_roles()
    {
        // The employee holds two configurable roles, so the Personsertifisering row must not add
        // pages.
        SignedIn("Prosjektleder", "Forskningsleder");
        store.GetAllAsync(Arg.Any<CancellationToken>()).Returns(
        [
            new() { Role = "Prosjektleder", AllowedPageIds = [RolePageCatalog.FollowUps] },
            new() { Role = "Forskningsleder", AllowedPageIds = [RolePageCatalog.Projects] },
            new() { Role = "Personsertifisering", AllowedPageIds = [RolePageCatalog.PersonApprovalsAll] },
        ]);

        var access = Assert.IsType<Result<CurrentRolePageAccessDto>.Succeeded>(await RolePages.GetCurrentAccessAsync(default)).Value;

        Assert.False(access.HasUnrestrictedAccess);
        // The result is the union of both roles' pages, ordered Projects then FollowUps, not in
        // the order the roles were given.
        Assert.Equal([RolePageCatalog.Projects, RolePageCatalog.FollowUps], access.AllowedPageIds);
    }

    [Fact]
    public async Task Administrators_see_every_page_and_an_unknown_user_is_unauthorized()
    {
        // Signing in as SIC-medarbeider is expected to give unrestricted access and the full
        // catalog list without any settings rows.
        SignedIn("SIC-medarbeider");
        var access = Assert.IsType<Result<CurrentRolePageAccessDto>.Succeeded>(await RolePages.GetCurrentAccessAsync(default)).Value;
        Assert.True(access.HasUnrestrictedAccess);
        Assert.Equal(RolePageCatalog.AllPageIds, access.AllowedPageIds);

        // A successful resolution with no employee context must become an unauthorized failure,
        // not empty access.
        resolver.ResolveCurrentEmployeeResultAsync(Arg.Any<CancellationToken>()).Returns(Result.Success(new CurrentEmployeeResolution(null)));
        var unknown = Assert.IsType<Result<CurrentRolePageAccessDto>.Failed>(await RolePages.GetCurrentAccessAsync(default));
        Assert.IsType<ResultFailure.UnauthorizedFailure>(unknown.Failure);
    }
}
