/*
 * Checks the employee authorization context that AddApplication registers, using a substitute
 * lookup and cache. Resolving an email either answers from the cache for a matching email and
 * token, or loads candidate employees, picks the active one, stores it under that token and
 * returns its roles de-duplicated. It also checks the failure reasons for former and unknown
 * employees and how cancellation is mapped. Finally it checks that invalidating a user changes
 * only that normalized email's cache token.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Users;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.Identity;

public class AuthorizationTests
{
    private readonly IAuthorizationEmployeeLookup lookup = Substitute.For<IAuthorizationEmployeeLookup>();
    private readonly IAuthorizationEmployeeCache cache = Substitute.For<IAuthorizationEmployeeCache>();
    private readonly IServiceProvider provider;

    public AuthorizationTests()
    {
        var services = new ServiceCollection().AddApplication().AddSingleton(lookup).AddSingleton(cache);
        provider = services.BuildServiceProvider();
    }

    /// <summary>
    /// Each call opens a new scope. The invalidation test passes only if token state outlives a
    /// single scope.
    /// </summary>
    private T Resolve<T>() where T : notnull => provider.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// The roles hold one name in two casings plus a blank entry. A context with a single role
    /// therefore shows both case-insensitive de-duplication and the dropping of blanks.
    /// </summary>
    private static AuthorizationEmployee Employee(int id, bool former = false) =>
        new(id, $"Ansatt {id}", 3, former, ["Prosjektleder", "prosjektleder", " "]);

    [Fact]
    public async Task Resolve_loads_the_active_employee_stores_it_and_gives_its_distinct_roles()
    {
        var active = Employee(2);
        // A former and an active candidate share the same email. Only the active one, id 2, must
        // be chosen and cached.
        lookup.LoadCandidatesByNormalizedEmailAsync("ola@sintef.no", Arg.Any<CancellationToken>()).Returns([Employee(1, former: true), active]);
        var service = Resolve<IAuthorizationEmployeeContextService>();
        // The token comes from the service itself, so the Store check can use the same value.
        var token = await service.GetCacheTokenAsync("ola@sintef.no");

        var context = Assert.IsType<Result<AuthorizationEmployeeContext>.Succeeded>(await service.ResolveAsync("ola@sintef.no", token)).Value;

        Assert.Equal(2, context.Employee.EmployeeId);
        Assert.Equal(["Prosjektleder"], context.Roles);
        cache.Received(1).Store("ola@sintef.no", token, active);
    }

    [Fact]
    public async Task Resolve_answers_from_the_cache_for_a_known_email_and_token()
    {
        // call[2] is the out parameter. Setting it makes TryGet hand back employee 5, so a hit
        // needs no lookup.
        cache.TryGet("ola@sintef.no", "t1", out Arg.Any<AuthorizationEmployee>())
            .Returns(call => { call[2] = Employee(5); return true; });

        var result = await Resolve<IAuthorizationEmployeeContextService>().ResolveAsync("ola@sintef.no", "t1");

        Assert.Equal(5, Assert.IsType<Result<AuthorizationEmployeeContext>.Succeeded>(result).Value.Employee.EmployeeId);
        await lookup.DidNotReceiveWithAnyArgs().LoadCandidatesByNormalizedEmailAsync(default!, default);
    }

    [Fact]
    public async Task Resolve_refuses_a_former_employee_and_an_unknown_email()
    {
        lookup.LoadCandidatesByNormalizedEmailAsync("tidligere@sintef.no", Arg.Any<CancellationToken>()).Returns([Employee(1, former: true)]);
        lookup.LoadCandidatesByNormalizedEmailAsync("ukjent@sintef.no", Arg.Any<CancellationToken>()).Returns([]);
        var service = Resolve<IAuthorizationEmployeeContextService>();

        // The token is arbitrary. The cache substitute misses by default, so both emails reach the
        // lookup.
        var former = Assert.IsType<Result<AuthorizationEmployeeContext>.Failed>(await service.ResolveAsync("tidligere@sintef.no", "t")).Failure;
        var unknown = Assert.IsType<Result<AuthorizationEmployeeContext>.Failed>(await service.ResolveAsync("ukjent@sintef.no", "t")).Failure;

        Assert.Equal(AuthorizationEmployeeUnauthorizedReason.FormerEmployee, AuthorizationEmployeeContextFailures.GetUnauthorizedReason(former));
        Assert.Equal(AuthorizationEmployeeUnauthorizedReason.EmployeeNotFound, AuthorizationEmployeeContextFailures.GetUnauthorizedReason(unknown));
        // The unknown-email failure also carries the normalized email that was looked up.
        Assert.Equal("ukjent@sintef.no", AuthorizationEmployeeContextFailures.GetNormalizedEmail(unknown));
        cache.DidNotReceiveWithAnyArgs().Store(default!, default!, default!);
    }

    [Fact]
    public async Task Resolve_reports_a_cancelled_request_as_client_canceled()
    {
        using var cancellation = new CancellationTokenSource();
        cancellation.Cancel();
        // The lookup throws OperationCanceledException for an already cancelled token. The service
        // returns this as a ClientCanceledFailure result rather than throwing.
        lookup.LoadCandidatesByNormalizedEmailAsync("ola@sintef.no", cancellation.Token)
            .Returns<IReadOnlyList<AuthorizationEmployee>>(_ => throw new OperationCanceledException(cancellation.Token));

        var result = await Resolve<IAuthorizationEmployeeContextService>().ResolveAsync("ola@sintef.no", "t", cancellation.Token);

        Assert.IsType<ResultFailure.ClientCanceledFailure>(Assert.IsType<Result<AuthorizationEmployeeContext>.Failed>(result).Failure);
    }

    [Fact]
    public async Task Invalidating_a_user_rotates_the_token_of_the_normalized_email_only()
    {
        var tokens = Resolve<IUserAuthCacheInvalidationService>();
        var before = await tokens.GetCurrentTokenAsync("ola@sintef.no");
        var other = await tokens.GetCurrentTokenAsync("kari@sintef.no");
        Assert.Equal(before, await tokens.GetCurrentTokenAsync("ola@sintef.no"));

        // Surrounding spaces and mixed case still rotate the token of the lower-case form, so the
        // email is trimmed and lower-cased first. A null email is accepted without throwing.
        await Resolve<CurrentUserAuthCacheInvalidationService>().InvalidateAsync(" Ola@Sintef.no ");
        await Resolve<CurrentUserAuthCacheInvalidationService>().InvalidateAsync(null);

        Assert.NotEqual(before, await tokens.GetCurrentTokenAsync("ola@sintef.no"));
        // The other email's token is unchanged, so rotation is per normalized email and not
        // global.
        Assert.Equal(other, await tokens.GetCurrentTokenAsync("kari@sintef.no"));
    }
}
