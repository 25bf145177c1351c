/*
 * Tests the company mutation and contact management services, resolved from Composition with
 * NSubstitute repositories, a provisioning fake, a unit of work and a fixed clock. Mutation tests
 * cover create, update and delete, walking GetParentNodeAsync to find parent cycles, and refusing
 * deactivation while HasActiveApprovalsAsync reports approvals on the clock's date. Contact tests
 * map each repository outcome enum to success, NotFound or Conflict. They also check that a login
 * is queued only for a successful creation and only after the transaction call.
 */
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.Companies;
using CertAdmin.Domain.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Time.Testing;
using static CertAdmin.Application.Features.Companies.ICompanyRepository;

namespace CertAdmin.Application.Tests.Companies;

public class CompanyTests
{
    private readonly ICompanyRepository companies = Substitute.For<ICompanyRepository>();
    private readonly ICompanyContactRepository contacts = Substitute.For<ICompanyContactRepository>();
    private readonly IUserProvisioningService provisioning = Substitute.For<IUserProvisioningService>();
    /// <summary>
    /// Set up with RunsOperations for CompanyContactCreateResult, the result type of the
    /// transaction that creates a contact.
    /// </summary>
    private readonly IUnitOfWork unitOfWork = Substitute.For<IUnitOfWork>().RunsOperations<CompanyContactCreateResult>();

    /// <summary>
    /// Builds a new container on every call with the substitutes as singletons, so stubs set before
    /// Resolve are seen by the service.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(companies).AddSingleton(contacts).AddSingleton(provisioning).AddSingleton(unitOfWork)
        .AddSingleton<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(2026, 5, 4, 10, 0, 0, TimeSpan.Zero))));

    /// <summary>
    /// Only the parent id and the active flag vary. Everything else stays fixed.
    /// </summary>
    private static CompanyMutationValues Values(int? parentId = null, bool isActive = true) =>
        new(parentId, "K-1", null, "Acme", null, null, null, null, false, isActive, null, [], []);

    /// <summary>
    /// Stubs GetForUpdateAsync for one id and returns the context, so a test can check that
    /// SaveAsync got that same object.
    /// </summary>
    private CompanyUpdateContext Existing(int id, bool isActive = true)
    {
        var context = new CompanyUpdateContext(new Company { IsActive = isActive }, [], []);
        companies.GetForUpdateAsync(id, Arg.Any<CancellationToken>()).Returns(context);
        return context;
    }

    [Fact]
    public async Task Create_and_update_save_the_company()
    {
        var values = Values(parentId: 2);
        companies.CreateCompanyAsync(values, Arg.Any<CancellationToken>()).Returns(11);
        var context = Existing(1);
        // Parent 2 points to 3, and 3 is not stubbed here. The update still succeeds.
        companies.GetParentNodeAsync(2, Arg.Any<CancellationToken>()).Returns(new CompanyParentNode(2, 3));
        var service = Resolve<CompanyMutationService>();

        Assert.Equal(11, Assert.IsType<Result<int>.Succeeded>(await service.CreateCompanyAsync(values, default)).Value);
        Assert.IsType<Result.Succeeded>(await service.UpdateCompanyAsync(1, values, default));
        await companies.Received(1).SaveAsync(context, values, Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task Update_refuses_a_parent_chain_back_to_the_company_and_an_unknown_company()
    {
        Existing(1);
        companies.GetParentNodeAsync(2, Arg.Any<CancellationToken>()).Returns(new CompanyParentNode(2, 3));
        // Builds the chain 2→3→1, so making 1 the child of 2 leads back to 1. A parent of 1 is
        // refused directly, and company 5 has no update context, which gives NotFound.
        companies.GetParentNodeAsync(3, Arg.Any<CancellationToken>()).Returns(new CompanyParentNode(3, 1));
        var service = Resolve<CompanyMutationService>();

        var cycle = (Result.Failed)await service.UpdateCompanyAsync(1, Values(parentId: 2), default);
        var self = (Result.Failed)await service.UpdateCompanyAsync(1, Values(parentId: 1), default);
        var unknown = (Result.Failed)await service.UpdateCompanyAsync(5, Values(), default);

        Assert.IsType<ResultFailure.ValidationFailure>(cycle.Failure);
        Assert.IsType<ResultFailure.ValidationFailure>(self.Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(unknown.Failure);
        await companies.DidNotReceiveWithAnyArgs().SaveAsync(default!, default!, default);
    }

    [Fact]
    public async Task A_company_with_active_approvals_today_cannot_be_deactivated()
    {
        Existing(1);
        Existing(2, isActive: false);
        // Any company has active approvals on the clock's date at midnight. Active company 1
        // cannot be switched off, but company 2 is already inactive and saves despite the
        // approvals.
        companies.HasActiveApprovalsAsync(Arg.Any<int>(), new DateTime(2026, 5, 4), Arg.Any<CancellationToken>()).Returns(true);
        var service = Resolve<CompanyMutationService>();

        Assert.IsType<ResultFailure.ConflictFailure>(((Result.Failed)await service.UpdateCompanyAsync(1, Values(isActive: false), default)).Failure);
        Assert.IsType<Result.Succeeded>(await service.UpdateCompanyAsync(2, Values(isActive: false), default));
    }

    [Fact]
    public async Task Delete_removes_an_unlinked_company_and_refuses_linked_or_unknown_ones()
    {
        // With all three flags false, the delete succeeds. Company 2 sets the third flag and gets
        // a conflict, and id 3 is not stubbed, which gives NotFound.
        var free = new CompanyDeleteContext(new Company(), false, false, false);
        companies.GetForDeleteAsync(1, Arg.Any<CancellationToken>()).Returns(free);
        companies.GetForDeleteAsync(2, Arg.Any<CancellationToken>()).Returns(new CompanyDeleteContext(new Company(), false, false, true));
        var service = Resolve<CompanyMutationService>();

        Assert.IsType<Result.Succeeded>(await service.DeleteCompanyAsync(1, default));
        Assert.IsType<ResultFailure.ConflictFailure>(((Result.Failed)await service.DeleteCompanyAsync(2, default)).Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result.Failed)await service.DeleteCompanyAsync(3, default)).Failure);
        await companies.Received(1).DeleteAsync(free, Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task A_contact_is_read_for_editing_or_not_found_for_the_company_or_the_link()
    {
        // Company 1 has contact 7. Person 8 there gives the contact-not-found detail, and because
        // company 2 does not exist, it gives the company-not-found detail.
        contacts.GetContactForEditAsync(1, 7).Returns(new CompanyContactEditDto { PersonId = 7 });
        contacts.CompanyExistsAsync(1).Returns(true);
        var service = Resolve<CompanyContactManagementService>();

        Assert.IsType<Result<CompanyContactEditDto>.Succeeded>(await service.GetContactForEditAsync(1, 7));
        Assert.Equal("Fant ikke kontaktperson for selskapet", ((Result<CompanyContactEditDto>.Failed)await service.GetContactForEditAsync(1, 8)).Failure.Detail);
        Assert.Equal("Fant ikke selskap", ((Result<CompanyContactEditDto>.Failed)await service.GetContactForEditAsync(2, 8)).Failure.Detail);
    }

    [Theory]
    [InlineData(CompanyContactEditOutcome.Updated, null)]
    [InlineData(CompanyContactEditOutcome.CompanyNotFound, typeof(ResultFailure.NotFoundFailure))]
    [InlineData(CompanyContactEditOutcome.ContactLinkNotFound, typeof(ResultFailure.NotFoundFailure))]
    [InlineData(CompanyContactEditOutcome.Conflict, typeof(ResultFailure.ConflictFailure))]
    public async Task Update_maps_each_outcome(CompanyContactEditOutcome outcome, Type? failure)
    {
        var command = new CompanyContactEditCommandDto();
        contacts.UpdateContactAsync(1, 7, command).Returns(outcome);

        // The `as` cast gives null for a success, which matches the null expected in the Updated
        // row.
        Assert.Equal(failure, ((await Resolve<CompanyContactManagementService>().UpdateContactAsync(1, 7, command)) as Result.Failed)?.Failure.GetType());
    }

    [Theory]
    [InlineData(CompanyContactAddOutcome.Added, null)]
    [InlineData(CompanyContactAddOutcome.CompanyNotFound, typeof(ResultFailure.NotFoundFailure))]
    [InlineData(CompanyContactAddOutcome.PersonNotFound, typeof(ResultFailure.NotFoundFailure))]
    [InlineData(CompanyContactAddOutcome.ContactLinkAlreadyExists, typeof(ResultFailure.ConflictFailure))]
    [InlineData(CompanyContactAddOutcome.Conflict, typeof(ResultFailure.ConflictFailure))]
    public async Task Adding_an_existing_person_maps_each_outcome(CompanyContactAddOutcome outcome, Type? failure)
    {
        // A PersonId selects the path that links an existing person, so no contact is ever
        // created.
        var command = new CompanyContactAddCommandDto { PersonId = 7 };
        contacts.AddContactAsync(1, command).Returns(outcome);

        var result = await Resolve<CompanyContactManagementService>().AddContactAsync(1, command);

        Assert.Equal(failure, (result as Result<CompanyContactCreatedDto>.Failed)?.Failure.GetType());
        await contacts.DidNotReceiveWithAnyArgs().CreateContactAndLinkAsync(default, default!);
    }

    [Theory]
    [InlineData(CompanyContactLinkOutcome.Linked, null)]
    [InlineData(CompanyContactLinkOutcome.CompanyNotFound, typeof(ResultFailure.NotFoundFailure))]
    [InlineData(CompanyContactLinkOutcome.PersonNotFound, typeof(ResultFailure.NotFoundFailure))]
    [InlineData(CompanyContactLinkOutcome.AlreadyLinked, typeof(ResultFailure.ConflictFailure))]
    [InlineData(CompanyContactLinkOutcome.Conflict, typeof(ResultFailure.ConflictFailure))]
    public async Task Link_maps_each_outcome(CompanyContactLinkOutcome outcome, Type? failure)
    {
        var command = new CompanyContactLinkCommandDto { PersonId = 7 };
        contacts.LinkContactAsync(1, command).Returns(outcome);

        Assert.Equal(failure, ((await Resolve<CompanyContactManagementService>().LinkContactAsync(1, command)) as Result.Failed)?.Failure.GetType());
    }

    [Fact]
    public async Task Adding_a_new_person_creates_and_links_it_and_queues_its_login_after_the_commit()
    {
        // Matches only if the first name and the login flag reach the repository.
        contacts.CreateContactAndLinkAsync(1, Arg.Is<CompanyContactCreateCommandDto>(c => c.FirstName == "Kari" && c.LogonAccess))
            .Returns(new CompanyContactCreateResult(CompanyContactCreateOutcome.Created, 8, "kari@firma.no"));

        var result = await Resolve<CompanyContactManagementService>().AddContactAsync(1, new CompanyContactAddCommandDto { FirstName = "Kari", LastName = "N", LogonAccess = true });

        Assert.Equal(8, Assert.IsType<Result<CompanyContactCreatedDto>.Succeeded>(result).Value.PersonId);
        // The login is queued with the e-mail from the create result, after the transaction call.
        Received.InOrder(() =>
        {
            unitOfWork.ExecuteInTransactionAsync(Arg.Any<Func<CancellationToken, Task<CompanyContactCreateResult>>>(), Arg.Any<CancellationToken>());
            provisioning.QueueCreateUserAsync("kari@firma.no", true, false, Arg.Any<CancellationToken>());
        });
    }

    [Fact]
    public async Task Creating_a_contact_that_fails_queues_no_login_and_remove_needs_a_link()
    {
        // A failed creation queues no login even though an e-mail is returned.
        contacts.CreateContactAndLinkAsync(2, Arg.Any<CompanyContactCreateCommandDto>())
            .Returns(new CompanyContactCreateResult(CompanyContactCreateOutcome.CompanyNotFound, null, "x@y.no"));
        // Removal succeeds only for the linked person 7. Person 8 gives a failure.
        contacts.DeleteContactFromCompanyAsync(1, 7).Returns(true);
        var service = Resolve<CompanyContactManagementService>();

        Assert.IsType<Result<CompanyContactCreatedDto>.Failed>(await service.CreateContactAsync(2, new CompanyContactCreateCommandDto()));
        Assert.IsType<Result.Succeeded>(await service.DeleteContactAsync(1, 7));
        Assert.IsType<Result.Failed>(await service.DeleteContactAsync(1, 8));
        await provisioning.DidNotReceiveWithAnyArgs().QueueCreateUserAsync(default!);
    }
}
