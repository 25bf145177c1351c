/*
 * Tests the employee services against substitute repositories, queries, resolver and auth cache.
 * CurrentUserReadService returns the signed-in employee and roles, EmployeeDetailsService reads
 * one employee, and EmployeeProfileMutationService creates, updates and deletes. Mutations are
 * expected to check role grants first, let the repository make the change, and then invalidate the
 * auth cache for each email the repository reports, using a distinct reason string per case.
 * Delete reads deletion facts first and refuses active or still-linked employees before any delete
 * or invalidation.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.Employees;
using CertAdmin.Application.Features.Users;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace CertAdmin.Application.Tests.Identity;

public class EmployeeTests
{
    private readonly IEmployeeRepository repository = Substitute.For<IEmployeeRepository>();
    private readonly IEmployeeDetailsQuery details = Substitute.For<IEmployeeDetailsQuery>();
    private readonly ICurrentUserEmployeeQuery currentUserQuery = Substitute.For<ICurrentUserEmployeeQuery>();
    private readonly IEmployeeRoleAssignmentQuery roleIds = Substitute.For<IEmployeeRoleAssignmentQuery>();
    private readonly ICurrentEmployeeResolver resolver = Substitute.For<ICurrentEmployeeResolver>();
    private readonly IUserAuthCacheInvalidationService authCache = Substitute.For<IUserAuthCacheInvalidationService>();
    private readonly IUnitOfWork unitOfWork = Substitute.For<IUnitOfWork>();

    public EmployeeTests()
    {
        // The grant theory shows that a SIC-medarbeider is refused role id 1 and a Prosjektleder
        // is refused id 2. So id 1 is the role that only administrators may grant.
        roleIds.GetRoleAssignmentRoleIdsAsync(Arg.Any<CancellationToken>()).Returns(new EmployeeRoleAssignmentRoleIds(1, 2));
        // The unit of work is prepared for both mutation result types the service uses.
        unitOfWork.RunsOperations<Result<EmployeeProfileMutation<EmployeeDetailsDto>>>();
        unitOfWork.RunsOperations<Result<EmployeeProfileMutation<int>>>();
    }

    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(repository).AddSingleton(details).AddSingleton(currentUserQuery).AddSingleton(roleIds)
        .AddSingleton(resolver).AddSingleton(authCache).AddSingleton(unitOfWork)
        .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>)));

    /// <summary>
    /// The signed-in employee is always id 9, with the given roles.
    /// </summary>
    private void SignedIn(params string[] roles) =>
        resolver.ResolveCurrentEmployeeResultAsync(Arg.Any<CancellationToken>())
            .Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(9, roles, null))));

    /// <summary>
    /// Builds facts for employee 4 with a fixed email. former may be true, false or null, and
    /// linkedProjects fills ManagerForProjectCount, the association the refusal test uses.
    /// </summary>
    private static EmployeeDeletionFacts Facts(bool? former, int linkedProjects = 0) =>
        new(4, "per@sintef.no", former, new EmployeeAssociatedRecords { ManagerForProjectCount = linkedProjects });

    [Fact]
    public async Task Who_am_i_gives_the_active_employee_and_the_roles()
    {
        SignedIn("Prosjektleder");
        // Only id 9, the resolver's employee id, is stubbed, so the read must look up the
        // signed-in employee by that id.
        currentUserQuery.GetActiveEmployeeByIdAsync(9, Arg.Any<CancellationToken>()).Returns(new EmployeeListDto { Id = 9, Name = "Per" });
        var service = Resolve<CurrentUserReadService>();

        // Both reads return a wrapper whose Outcome holds the result.
        var employee = Assert.IsType<Result<CurrentUserEmployee>.Succeeded>((await service.GetEmployeeAsync()).Outcome).Value;
        var roles = Assert.IsType<Result<List<string>>.Succeeded>((await service.GetRolesAsync()).Outcome).Value;

        Assert.Equal("Per", employee.Employee!.Name);
        Assert.Equal(["Prosjektleder"], roles);
    }

    [Fact]
    public async Task Who_am_i_is_service_unavailable_when_authorization_data_cannot_be_read_and_not_found_without_roles()
    {
        var service = Resolve<CurrentUserReadService>();
        // Signed in with no roles, the roles read gives a NotFoundFailure rather than an empty
        // list.
        SignedIn();
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result<List<string>>.Failed)(await service.GetRolesAsync()).Outcome).Failure);

        var unavailable = new AuthorizationDataUnavailableException("nede");
        // The resolver throws instead of returning a result. The read turns this into
        // ServiceUnavailableFailure and exposes the same exception instance on
        // UnavailableException.
        resolver.ResolveCurrentEmployeeResultAsync(Arg.Any<CancellationToken>()).Returns<Result<CurrentEmployeeResolution>>(_ => throw unavailable);
        var read = await service.GetEmployeeAsync();

        Assert.IsType<ResultFailure.ServiceUnavailableFailure>(((Result<CurrentUserEmployee>.Failed)read.Outcome).Failure);
        Assert.Same(unavailable, read.UnavailableException);
    }

    [Fact]
    public async Task An_employee_is_read_or_not_found()
    {
        details.GetEmployeeAsync(4, Arg.Any<CancellationToken>()).Returns(new EmployeeDetailsDto { Id = 4 });
        var service = Resolve<EmployeeDetailsService>();

        Assert.IsType<Result<EmployeeDetailsDto>.Succeeded>(await service.GetEmployeeAsync(4));
        // Id 5 is not stubbed, and the service reports it as a failure.
        Assert.IsType<Result<EmployeeDetailsDto>.Failed>(await service.GetEmployeeAsync(5));
    }

    [Fact]
    public async Task Create_checks_the_role_grants_saves_and_invalidates_the_new_email()
    {
        // A SIC-medarbeider may grant role 2, so the create passes the grant check.
        SignedIn("SIC-medarbeider");
        var dto = new EmployeeCreateUpdateDto { EmployeeRoles = [new EmployeeRoleDto { RoleId = 2 }] };
        repository.CreateEmployeeAsync(dto, Arg.Any<CancellationToken>())
            .Returns(Result.Success(new EmployeeProfileMutation<EmployeeDetailsDto>(new EmployeeDetailsDto { Id = 4 }, currentEmail: "ny@sintef.no")));

        var result = await Resolve<EmployeeProfileMutationService>().CreateEmployeeAsync(dto);

        Assert.Equal(4, Assert.IsType<Result<EmployeeDetailsDto>.Succeeded>(result).Value.Id);
        // After a create, only the current email is invalidated. Each reason string marks which of
        // the three invalidation cases ran.
        await authCache.Received(1).InvalidateAsync("ny@sintef.no", "employee-create-current-email", Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task Update_invalidates_both_the_old_and_the_new_email()
    {
        var dto = new EmployeeCreateUpdateDto();
        // The mutation reports a previous and a current email. Both are invalidated, so cached
        // tokens for the old address stop matching after an email change.
        repository.UpdateEmployeeAsync(4, dto, Arg.Any<CancellationToken>())
            .Returns(Result.Success(new EmployeeProfileMutation<EmployeeDetailsDto>(new EmployeeDetailsDto { Id = 4 }, "gammel@sintef.no", "ny@sintef.no")));

        Assert.IsType<Result<EmployeeDetailsDto>.Succeeded>(await Resolve<EmployeeProfileMutationService>().UpdateEmployeeAsync(4, dto));

        await authCache.Received(1).InvalidateAsync("gammel@sintef.no", "employee-update-previous-email", Arg.Any<CancellationToken>());
        await authCache.Received(1).InvalidateAsync("ny@sintef.no", "employee-update-current-email", Arg.Any<CancellationToken>());
    }

    /// <summary>
    /// Each row is a role and a role id that role may not grant. A Prosjektleder may grant no role,
    /// and a SIC-medarbeider may not grant id 1.
    /// </summary>
    [Theory]
    [InlineData("Prosjektleder", 2)]
    [InlineData("SIC-medarbeider", 1)]
    public async Task Only_administrators_and_sic_grant_roles_and_only_administrators_grant_administrator(string role, int roleId)
    {
        SignedIn(role);
        var dto = new EmployeeCreateUpdateDto { EmployeeRoles = [new EmployeeRoleDto { RoleId = roleId }] };

        // A refused grant surfaces as UnauthorizedAccessException rather than a failed result, and
        // the repository is never called.
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Resolve<EmployeeProfileMutationService>().CreateEmployeeAsync(dto));
        await repository.DidNotReceiveWithAnyArgs().CreateEmployeeAsync(default!, default);
    }

    [Fact]
    public async Task Delete_removes_a_former_employee_without_links_and_invalidates_the_email()
    {
        // A former employee with no linked projects may be deleted. TryDeleteEmployeeAsync
        // returning true marks the delete as done.
        repository.GetEmployeeDeletionFactsAsync(4, Arg.Any<CancellationToken>()).Returns(Facts(former: true));
        repository.TryDeleteEmployeeAsync(4, Arg.Any<CancellationToken>()).Returns(true);

        Assert.IsType<Result.Succeeded>(await Resolve<EmployeeProfileMutationService>().DeleteEmployeeAsync(4));
        await authCache.Received(1).InvalidateAsync("per@sintef.no", "employee-delete-current-email", Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task Delete_is_refused_for_an_active_or_linked_employee_and_not_found_for_an_unknown_one()
    {
        // Successive calls for id 4 get successive facts: first an active employee, then a former
        // one still managing two projects. Id 5 has no stub, so it is unknown.
        repository.GetEmployeeDeletionFactsAsync(4, Arg.Any<CancellationToken>()).Returns(Facts(former: false), Facts(former: true, linkedProjects: 2));
        var service = Resolve<EmployeeProfileMutationService>();

        var active = (Result.Failed)await service.DeleteEmployeeAsync(4);
        var linked = (Result.Failed)await service.DeleteEmployeeAsync(4);
        var unknown = (Result.Failed)await service.DeleteEmployeeAsync(5);

        Assert.IsType<ResultFailure.ConflictFailure>(active.Failure);
        // The linked refusal exposes the associated records in the failure's extensions under
        // associatedRecords.
        Assert.True(linked.Failure.Extensions.ContainsKey("associatedRecords"));
        Assert.IsType<ResultFailure.NotFoundFailure>(unknown.Failure);
        // None of the three cases reaches the delete or the cache invalidation.
        await repository.DidNotReceiveWithAnyArgs().TryDeleteEmployeeAsync(default, default);
        await authCache.DidNotReceiveWithAnyArgs().InvalidateAsync(default!, default!, default);
    }
}
