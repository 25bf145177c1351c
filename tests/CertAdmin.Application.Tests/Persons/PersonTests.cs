/*
 * Tests the person services: details, photo read and mutation, provisioning mutations, company
 * moves and deletion. Each is resolved through Composition with NSubstitute ports and a shared
 * unit-of-work substitute. The provisioning tests check that a new login is queued only after the
 * transactional unit of work has run. Unmapped repository outcomes are checked against the exact
 * failure detail or type the service must return.
 */
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.Persons;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.Persons;

public class PersonTests
{
    private readonly IPersonDetailsQuery details = Substitute.For<IPersonDetailsQuery>();
    private readonly IPersonMutationFacts facts = Substitute.For<IPersonMutationFacts>();
    private readonly IPersonRepository repository = Substitute.For<IPersonRepository>();
    private readonly IPersonPhotoQuery photos = Substitute.For<IPersonPhotoQuery>();
    private readonly IPersonPhotoRepository photoRepository = Substitute.For<IPersonPhotoRepository>();
    private readonly IUserProvisioningService provisioning = Substitute.For<IUserProvisioningService>();
    /// <summary>
    /// Kept as a field so the ordering test can check this same instance's
    /// ExecuteInTransactionAsync call.
    /// </summary>
    private readonly IUnitOfWork unitOfWork = Substitute.For<IUnitOfWork>().RunsOperations<Result<PersonDto>>();

    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(details).AddSingleton(facts).AddSingleton(repository).AddSingleton(photos)
        .AddSingleton(photoRepository).AddSingleton(provisioning).AddSingleton(unitOfWork));

    [Fact]
    public async Task A_person_and_a_photo_are_read_or_not_found()
    {
        details.GetPerson(1, default).Returns(new PersonDetailsDto());
        photos.GetPersonPhoto(1, default).Returns(new PersonPictureVm());

        Assert.IsType<Result<PersonDetailsDto>.Succeeded>(await Resolve<PersonDetailsService>().GetPerson(1, default));
        Assert.IsType<Result<PersonDetailsDto>.Failed>(await Resolve<PersonDetailsService>().GetPerson(2, default));
        Assert.IsType<Result<PersonPictureVm>.Succeeded>(await Resolve<PersonPhotoReadService>().GetPersonPhoto(1, default));
        Assert.IsType<Result<PersonPictureVm>.Failed>(await Resolve<PersonPhotoReadService>().GetPersonPhoto(2, default));
    }

    [Fact]
    public async Task A_photo_is_published_and_deleted()
    {
        // Deleting photo 1 reports a removal, while photo 2 gets the default false and must become
        // Failed.
        photoRepository.DeletePersonPhoto(1, default).Returns(true);
        var service = Resolve<PersonPhotoMutationService>();

        await service.PublishPhotoAsync(1, [1, 2], "png", default);

        // The published bytes and extension reach the repository unchanged.
        await photoRepository.Received(1).PublishPhotoAsync(1, Arg.Is<byte[]>(b => b.Length == 2), "png", default);
        Assert.IsType<Result.Succeeded>(await service.DeletePersonPhoto(1, default));
        Assert.IsType<Result.Failed>(await service.DeletePersonPhoto(2, default));
    }

    [Fact]
    public async Task Creating_a_person_with_a_login_queues_it_after_the_commit()
    {
        var person = new PersonCreateDto { Email = "ola@firma.no" };
        // The mutation result carries the address to provision. The update test's mutation has
        // none, so no user is queued for it.
        repository.CreatePersonAsync(person).Returns(new PersonMutation<PersonDto>(new PersonDto(), "ola@firma.no"));

        Assert.IsType<Result<PersonDto>.Succeeded>(await Resolve<PersonProvisioningMutationService>().CreatePersonAsync(person));
        // Checks that the transaction ran before user creation was queued, so no login is
        // requested for a person whose commit never happened.
        Received.InOrder(() =>
        {
            unitOfWork.ExecuteInTransactionAsync(Arg.Any<Func<CancellationToken, Task<Result<PersonDto>>>>(), Arg.Any<CancellationToken>());
            provisioning.QueueCreateUserAsync("ola@firma.no", true, false, Arg.Any<CancellationToken>());
        });
    }

    [Fact]
    public async Task Update_needs_a_known_person_and_one_work_email()
    {
        facts.PersonExistsAsync(1).Returns(true);
        repository.UpdatePersonAsync(1, Arg.Any<PersonUpdateDto>()).Returns(new PersonMutation<PersonDto>(new PersonDto()));
        var service = Resolve<PersonProvisioningMutationService>();

        Assert.IsType<Result<PersonDto>.Succeeded>(await service.UpdatePersonAsync(1, new PersonUpdateDto { Email = "a@b.no" }));
        // Two addresses separated by a semicolon are refused for the work email field.
        var twoEmails = (Result<PersonDto>.Failed)await service.UpdatePersonAsync(1, new PersonUpdateDto { Email = "a@b.no;c@d.no" });
        var unknown = (Result<PersonDto>.Failed)await service.UpdatePersonAsync(2, new PersonUpdateDto());

        Assert.Equal("E-post arbeid kan bare inneholde én adresse.", twoEmails.Failure.Detail);
        Assert.IsType<ResultFailure.NotFoundFailure>(unknown.Failure);
        // No update, successful or refused, queues a user.
        await provisioning.DidNotReceiveWithAnyArgs().QueueCreateUserAsync(default!);
    }

    [Theory]
    [InlineData(PersonCompanyMoveOutcome.Moved, null)]
    [InlineData(PersonCompanyMoveOutcome.PersonNotFound, "Fant ikke person")]
    [InlineData(PersonCompanyMoveOutcome.SourceCompanyLinkNotFound, "Personen er ikke knyttet til selskap med ID 2.")]
    [InlineData(PersonCompanyMoveOutcome.TargetCompanyNotFound, "Fant ikke selskap med ID 3.")]
    public async Task Moving_a_person_maps_each_outcome(PersonCompanyMoveOutcome outcome, string? failure)
    {
        var move = new MovePersonCompanyDto { FromCompanyId = 2, ToCompanyId = 3 };
        repository.MovePersonCompanyAsync(1, move, default).Returns(new PersonCompanyMoveResult(outcome, new PersonDetailsDto()));

        var result = await Resolve<PersonMutationService>().MovePersonCompanyAsync(1, move);

        // A successful result gives no Failed cast, so Moved expects null. Each other outcome maps
        // to its own detail text.
        Assert.Equal(failure, (result as Result<PersonDetailsDto>.Failed)?.Failure.Detail);
    }

    [Fact]
    public async Task Deleting_a_person_is_not_found_when_nothing_was_deleted()
    {
        repository.DeletePersonAsync(1).Returns(true);
        var service = Resolve<PersonMutationService>();

        Assert.IsType<Result.Succeeded>(await service.DeletePersonAsync(1));
        // A delete that reports nothing removed becomes a not-found failure.
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result.Failed)await service.DeletePersonAsync(2)).Failure);
    }
}
