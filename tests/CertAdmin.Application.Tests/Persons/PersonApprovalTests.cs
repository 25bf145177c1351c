/*
 * Tests the person-approval services: details, creation, update, history and next-number lookup.
 * Each is resolved through Composition with NSubstitute ports and a unit-of-work substitute. The
 * constructor makes issuer 1 and employer 2 known and lets only number "P-1" be claimed, so the
 * creation and update tests reach their conflict paths just by using another number. Tests check
 * both the Result or failure type returned and which claims and repository writes took place,
 * including the claim origin passed to the number registry.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.AuditEvents;
using CertAdmin.Application.Features.PersonApprovals;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.Persons;

public class PersonApprovalTests
{
    private readonly IPersonApprovalDetailsQuery details = Substitute.For<IPersonApprovalDetailsQuery>();
    private readonly IPersonApprovalMutationFacts facts = Substitute.For<IPersonApprovalMutationFacts>();
    private readonly IPersonApprovalNumberRegistry numbers = Substitute.For<IPersonApprovalNumberRegistry>();
    private readonly IPersonApprovalRepository repository = Substitute.For<IPersonApprovalRepository>();
    private readonly IPersonApprovalHistoryIdentityQuery identities = Substitute.For<IPersonApprovalHistoryIdentityQuery>();
    private readonly IPersonApprovalAuditHistoryQuery history = Substitute.For<IPersonApprovalAuditHistoryQuery>();
    private readonly IPersonApprovalNumberQuery nextNumbers = Substitute.For<IPersonApprovalNumberQuery>();

    /// <summary>
    /// Number claims other than "P-1" are left unconfigured, so they return false and count as
    /// numbers already taken.
    /// </summary>
    public PersonApprovalTests()
    {
        facts.IssuerExistsAsync(1).Returns(true);
        facts.EmployerExistsAsync(2).Returns(true);
        numbers.TryClaimAsync("P-1", Arg.Any<PersonApprovalNumberClaimOrigin>()).Returns(true);
    }

    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(details).AddSingleton(facts).AddSingleton(numbers).AddSingleton(repository)
        .AddSingleton(identities).AddSingleton(history).AddSingleton(nextNumbers)
        .AddSingleton(Substitute.For<IUnitOfWork>().RunsOperations<Result<PersonApprovalDto>>()));

    /// <summary>
    /// Defaults give a request that passes every reference check. Each test changes one argument to
    /// break a single check.
    /// </summary>
    private static PersonApprovalCreateDto Create(string number = "P-1", int? employerId = 2, int? standardId = null) =>
        new() { Number = number, IssuerId = 1, EmployerId = employerId, StandardId = standardId, ApprovalDisciplineId = 4 };

    [Fact]
    public async Task A_person_approval_is_read_or_not_found()
    {
        details.GetPersonApprovalAsync(1, default).Returns(new PersonApprovalDto());
        var service = Resolve<PersonApprovalDetailsService>();

        Assert.IsType<Result<PersonApprovalDto>.Succeeded>(await service.GetPersonApprovalAsync(1, default));
        // A missing approval gives a not-found detail message containing the requested id 2.
        Assert.Equal("Fant ikke persongodkjenning med id: 2", ((Result<PersonApprovalDto>.Failed)await service.GetPersonApprovalAsync(2, default)).Failure.Detail);
    }

    [Fact]
    public async Task Create_claims_the_number_as_a_manual_create_and_saves()
    {
        var request = Create();
        repository.CreatePersonApprovalAsync(request).Returns(new PersonApprovalDto { CertifiedPersonId = 9 });

        var result = await Resolve<PersonApprovalCreationService>().CreatePersonApprovalAsync(request);

        Assert.Equal(9, Assert.IsType<Result<PersonApprovalDto>.Succeeded>(result).Value.CertifiedPersonId);
        // A plain create claims its number with the ManualCreate origin.
        await numbers.Received(1).TryClaimAsync("P-1", PersonApprovalNumberClaimOrigin.ManualCreate);
    }

    [Fact]
    public async Task Create_for_an_existing_person_needs_the_person_and_its_references()
    {
        facts.CertifiedPersonExistsAsync(9).Returns(true);
        repository.CreatePersonApprovalForCertifiedPersonAsync(9, Arg.Any<PersonApprovalCreateDto>()).Returns(new PersonApprovalDto());
        var service = Resolve<PersonApprovalCreationService>();

        // Person 9 exists and person 8 does not. Employer 3 and standard 5 have no configured
        // existence, and "P-2" cannot be claimed, so each later call trips exactly one check.
        Assert.IsType<Result<PersonApprovalDto>.Succeeded>(await service.CreatePersonApprovalForCertifiedPersonAsync(9, Create()));
        var unknownPerson = (Result<PersonApprovalDto>.Failed)await service.CreatePersonApprovalForCertifiedPersonAsync(8, Create());
        var unknownEmployer = (Result<PersonApprovalDto>.Failed)await service.CreatePersonApprovalForCertifiedPersonAsync(9, Create(employerId: 3));
        var unknownStandard = (Result<PersonApprovalDto>.Failed)await service.CreatePersonApprovalForCertifiedPersonAsync(9, Create(standardId: 5));
        var takenNumber = (Result<PersonApprovalDto>.Failed)await service.CreatePersonApprovalForCertifiedPersonAsync(9, Create("P-2"));

        Assert.IsType<ResultFailure.NotFoundFailure>(unknownPerson.Failure);
        Assert.Equal("Fant ikke arbeidsgiver med ID 3.", unknownEmployer.Failure.Detail);
        Assert.Equal("Fant ikke standard med ID 5.", unknownStandard.Failure.Detail);
        Assert.IsType<ResultFailure.ConflictFailure>(takenNumber.Failure);
        // Only the first, valid request reaches the repository. All four refusals stop before any
        // write.
        await repository.Received(1).CreatePersonApprovalForCertifiedPersonAsync(9, Arg.Any<PersonApprovalCreateDto>());
    }

    [Fact]
    public async Task Update_claims_only_a_changed_number_as_a_renumbering()
    {
        facts.PersonApprovalExistsAsync(7).Returns(true);
        // Approval 7 currently holds "P-0". That makes the first update a no-op on the number and
        // the second a real renumbering.
        facts.GetNumberAsync(7).Returns("P-0");
        var same = new PersonApprovalUpdateDto { Number = "P-0", IssuerId = 1 };
        var renumbered = new PersonApprovalUpdateDto { Number = "P-1", IssuerId = 1 };
        var taken = new PersonApprovalUpdateDto { Number = "P-2", IssuerId = 1 };
        var service = Resolve<PersonApprovalUpdateService>();

        Assert.IsType<Result<PersonApprovalDto>.Succeeded>(await service.UpdatePersonApprovalAsync(7, same));
        Assert.IsType<Result<PersonApprovalDto>.Succeeded>(await service.UpdatePersonApprovalAsync(7, renumbered));
        Assert.IsType<ResultFailure.ConflictFailure>(((Result<PersonApprovalDto>.Failed)await service.UpdatePersonApprovalAsync(7, taken)).Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result<PersonApprovalDto>.Failed)await service.UpdatePersonApprovalAsync(8, same)).Failure);
        // Keeping the current number claims nothing. Changing it to "P-1" claims with the Renumber
        // origin.
        await numbers.DidNotReceive().TryClaimAsync("P-0", Arg.Any<PersonApprovalNumberClaimOrigin>());
        await numbers.Received(1).TryClaimAsync("P-1", PersonApprovalNumberClaimOrigin.Renumber);
        // The refused "P-2" update never writes.
        await repository.DidNotReceive().UpdatePersonApprovalAsync(7, taken);
    }

    [Fact]
    public async Task History_includes_the_certified_person_and_is_paged_like_the_audit_feed()
    {
        identities.GetCertifiedPersonIdAsync(7).Returns(9);
        // The history query is asked with the person id resolved from approval 7. It returns one
        // event out of 30 across 2 pages.
        history.GetPersonApprovalHistoryAsync(7, 9, 0, 20, false).Returns(new AuditEventQueryPage([new AuditEventDto()], 30, 2));
        var service = Resolve<PersonApprovalHistoryService>();

        var page = Assert.IsType<Result<AuditEventPageResult>.Succeeded>(await service.GetPersonApprovalHistoryAsync(7, 0, 20)).Value;

        // The page requested as 0 comes back with CurrentPage 1, while the totals are passed on
        // unchanged.
        Assert.Equal((1, 30, 2, 1), (page.Events.Count, page.TotalCount, page.TotalPages, page.CurrentPage));
        // Approval 8 has no configured identity, and the call uses the method's default paging.
        // The result must still be Failed.
        Assert.IsType<Result<AuditEventPageResult>.Failed>(await service.GetPersonApprovalHistoryAsync(8));
    }

    [Theory]
    [InlineData(PersonApprovalNumberCandidateStatus.Available, null)]
    [InlineData(PersonApprovalNumberCandidateStatus.DisciplineMissing, typeof(ResultFailure.NotFoundFailure))]
    [InlineData(PersonApprovalNumberCandidateStatus.MinimumMissing, typeof(ResultFailure.ConflictFailure))]
    [InlineData(PersonApprovalNumberCandidateStatus.InvalidRange, typeof(ResultFailure.ConflictFailure))]
    [InlineData(PersonApprovalNumberCandidateStatus.Exhausted, typeof(ResultFailure.ConflictFailure))]
    public async Task The_next_number_maps_each_candidate_status(PersonApprovalNumberCandidateStatus status, Type? failure)
    {
        // Every status comes with the same candidate "RA-100". Only Available may hand it out, and
        // the failure type depends on the status.
        nextNumbers.GetNextNumberCandidateAsync(4, default).Returns(new PersonApprovalNumberCandidate(status, "RA-100"));

        var result = await Resolve<PersonApprovalNumberService>().GetNextNumberAsync(4);

        Assert.Equal(failure, (result as Result<string>.Failed)?.Failure.GetType());
        // A success carries the candidate string, and a failure gives no value.
        Assert.Equal(failure is null ? "RA-100" : null, (result as Result<string>.Succeeded)?.Value);
    }
}
