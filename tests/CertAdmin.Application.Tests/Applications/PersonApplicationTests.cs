/*
 * Tests the person-application read service, command service, capability rules and intake
 * processor against NSubstitute fakes registered in a Ports container. The constructor sets up a
 * default passing case: a signed-in employee, a Received detail source, discipline 3 with standard
 * 11, scopes under 100, country 47, certified persons 8 and 9, certificate 55 and the number
 * SV-101. Each test changes single answers to force one failure. Work under the lock runs on one
 * shared ApplicationSubmission, so tests check its workflow and version after each call. The
 * intake tests stub paging, loading and pending notifications, then check how workflows start and
 * how outbox mail is staged.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Applications;
using CertAdmin.Application.Features.Applications.PersonApplications;
using CertAdmin.Application.Features.PersonApprovals;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Time.Testing;
using NSubstitute.ReturnsExtensions;

namespace CertAdmin.Application.Tests.Applications;

public class PersonApplicationTests
{
    /// <summary>
    /// Static, so every test in the class uses the same id. The detail-source stubs know only this
    /// id, and a fresh Guid stands for an unknown application.
    /// </summary>
    private static readonly Guid Id = Guid.NewGuid();
    /// <summary>
    /// Fixed UTC instant shared by the fake clock and the test data, so timestamps in the workflow
    /// can be compared exactly.
    /// </summary>
    private static readonly DateTime Now = new(2026, 12, 10, 8, 0, 0, DateTimeKind.Utc);
    private readonly Ports ports = new();
    private readonly ICurrentEmployeeResolver resolver;
    private readonly IPersonApplicationQuery query;
    private readonly IPersonApplicationReferenceQuery references;
    private readonly IPersonApprovalNumberRegistry numbers;
    private readonly IPersonApprovalRepository approvals;
    private readonly IApplicantAccountRepository accounts;
    private readonly IPersonApplicationWorkflowRepository locks;
    /// <summary>
    /// Version 4 matches the default command version and the detail source. The lock fake hands
    /// this instance to the service, and xUnit builds a new class instance per test, so changes
    /// from one test do not reach another.
    /// </summary>
    private readonly ApplicationSubmission submission = new()
    {
        Id = Id, PersonApprovalSubtype = "Sveiser", WorkflowVersion = 4, SubmittedAt = Now.AddDays(-3),
        PersonWorkflow = PersonApplicationWorkflow.Start(Now.AddDays(-3), null, null)
    };

    public PersonApplicationTests()
    {
        resolver = ports.Add<ICurrentEmployeeResolver>();
        // Default role for reading and deciding. SignedIn can be called again inside a test to
        // replace this answer.
        SignedIn("Personsertifisering");
        query = ports.Add<IPersonApplicationQuery>();
        query.GetDetailSourceAsync(Id, Arg.Any<ApplicationReadAccessScope>()).Returns(Source(PersonApplicationStage.Received));
        references = ports.Add<IPersonApplicationReferenceQuery>();
        // The catch-all null is set first because in NSubstitute the most recent matching setup
        // wins. The specific "Sveiser" answer therefore overrides it, and every other subtype
        // resolves to no discipline.
        references.ResolveDisciplineAsync(Arg.Any<string>()).ReturnsNull();
        references.ResolveDisciplineAsync("Sveiser").Returns(new PersonApplicationDisciplineReference(3, 30, "Sveiser"));
        references.StandardBelongsToDisciplineAsync(11, 3).Returns(true);
        // Counts only ids below 100 as belonging to discipline 3. A certificate with scope 100
        // sends {100, 6}, which counts 1 instead of 2, so ScopeIds is rejected.
        references.CountScopesInDisciplineAsync(Arg.Any<IReadOnlyCollection<int>>(), 3).Returns(call => call.Arg<IReadOnlyCollection<int>>().Count(id => id < 100));
        references.CountryExistsAsync(47).Returns(true);
        // Person 8 answers with true and person 9 with false. Any other id gives null, so both 9
        // and 10 fail in InvalidApprovals.
        references.FindCertifiedPersonAsync(Arg.Any<int>()).ReturnsNull();
        references.FindCertifiedPersonAsync(8).Returns(new PersonApplicationCertifiedPersonReference(8, true));
        references.FindCertifiedPersonAsync(9).Returns(new PersonApplicationCertifiedPersonReference(9, false));
        references.FindPersonCertificateAsync(Arg.Any<int>()).ReturnsNull();
        // Certificate 55 belongs to person 8. Id 56 hits the null catch-all and yields the
        // ExistingPersonApprovalId error.
        references.FindPersonCertificateAsync(55).Returns(new PersonApplicationExistingCertificate(55, 8, "Kari", "Nordmann", null, "P-55"));
        numbers = ports.Add<IPersonApprovalNumberRegistry>();
        // Only discipline 3 with the PersonApplication origin gets an Available number. One test
        // later changes this answer to Exhausted.
        numbers.ClaimNextAsync(3, PersonApprovalNumberClaimOrigin.PersonApplication)
            .Returns(new PersonApprovalNumberCandidate(PersonApprovalNumberCandidateStatus.Available, "SV-101"));
        approvals = ports.Add<IPersonApprovalRepository>();
        // The new-person path returns approval 77 and the certified-person-8 path returns 78. The
        // login grants are checked against these ids.
        approvals.CreatePersonApprovalAsync(Arg.Any<PersonApprovalCreateDto>()).Returns(new PersonApprovalDto { Id = 77 });
        approvals.CreatePersonApprovalForCertifiedPersonAsync(8, Arg.Any<PersonApprovalCreateDto>()).Returns(new PersonApprovalDto { Id = 78 });
        accounts = ports.Add<IApplicantAccountRepository>();
        locks = ports.Add<IPersonApplicationWorkflowRepository>();
        // Runs the callback at once on the shared submission with a default token and returns its
        // bool. Nothing is actually locked, so the effects are visible as soon as the call ends.
        locks.ExecuteLockedAsync(Id, Arg.Any<Func<ApplicationSubmission, CancellationToken, Task<bool>>>(), Arg.Any<CancellationToken>())
            .Returns(call => call.Arg<Func<ApplicationSubmission, CancellationToken, Task<bool>>>()(submission, default));
        ports.With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(Now)));
    }

    /// <summary>
    /// Employee id 7 with the given roles and no third value. Approval and correction tests expect
    /// id 7 to be recorded on the workflow.
    /// </summary>
    private void SignedIn(params string[] roles) =>
        resolver.ResolveCurrentEmployeeResultAsync().Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(7, roles, null))));

    /// <summary>
    /// Builds a detail source at version 4 with status Submitted and a JSON-object payload at
    /// schema 1. Setting migration adds the "Legacy" marker and the review flag, and archivedAt
    /// marks the source as archived.
    /// </summary>
    private static PersonApplicationDetailSource Source(
        PersonApplicationStage stage, bool migration = false, DateTime? archivedAt = null, string payload = "{\"person\":{}}", int schemaVersion = 1) =>
        new(Id, "P-1", ApprovalTypeId.Individual, "Sveiser", Now, 4, ApplicationStatus.Submitted, payload, schemaVersion, null, null, null, archivedAt,
            new PersonApplicationWorkflowSnapshot(stage, migration ? "Legacy" : null, migration, new(), new(), new(), null, new(), new(), new(), new()),
            null, [], new PersonApplicationDisciplineReference(3, 30, "Sveiser"), new PersonApplicationIssuerReference(1, "SINTEF"));

    /// <summary>
    /// The handoff follows from existingApprovalId: null selects NewCertificate, and any value
    /// selects ExistingApproval. Each command gets a new Guid in its metadata.
    /// </summary>
    private static ApprovePersonApplicationCommand Approve(
        PersonApplicationNewCertificateInput? certificate, int version = 4, int? existingApprovalId = null) =>
        new(new PersonApplicationCommandMetadata(version, Guid.NewGuid()),
            existingApprovalId is null ? PersonApplicationCertificateHandoff.NewCertificate : PersonApplicationCertificateHandoff.ExistingApproval,
            certificate, existingApprovalId, "Godkjent");

    /// <summary>
    /// The scope list repeats scopeId on purpose, so by default it is [5, 5, 6]. Setting newPerson
    /// to false drops the person details, and existingPersonId is set on its own, so both or
    /// neither can be given.
    /// </summary>
    private static PersonApplicationNewCertificateInput Certificate(
        int? countryId = 47, int? existingPersonId = null, bool newPerson = true, int standardId = 11, int scopeId = 5) =>
        new(newPerson ? new("Kari", "Nordmann", new DateOnly(1980, 5, 17), "Gate 1", "0150", "Oslo", countryId, "", "", "kari@firma.no", "") : null,
            existingPersonId, 12, standardId, 1, [scopeId, scopeId, 6], "Ja", null);

    /// <summary>
    /// Fails the test unless the result is the Failed case, then returns its failure.
    /// </summary>
    private static ResultFailure Failure<T>(Result<T> result) => Assert.IsType<Result<T>.Failed>(result).Failure;

    [Fact]
    public async Task The_queue_detail_history_and_certified_people_are_read_in_the_readers_scope()
    {
        // Matches only a scope that reads person applications, so the success below shows the
        // service built such a scope.
        query.ListAsync(Arg.Any<PersonApplicationQueueFilter>(), Arg.Is<ApplicationReadAccessScope>(s => s.ReadsPersonApplications)).Returns(new PersonApplicationQueuePageDto());
        query.GetHistoryAsync(Id, Arg.Any<ApplicationReadAccessScope>(), 0, 20).Returns(new PersonApplicationHistoryPageDto());
        query.GetDetailSourceAsync(Arg.Is<Guid>(id => id != Id), Arg.Any<ApplicationReadAccessScope>()).ReturnsNull();
        var service = ports.Resolve<PersonApplicationReadService>();

        Assert.IsType<Result<PersonApplicationQueuePageDto>.Succeeded>(await service.ListAsync(new() { Stage = PersonApplicationStage.Received }));
        var detail = Assert.IsType<Result<PersonApplicationDetailDto>.Succeeded>(await service.GetAsync(Id)).Value;
        Assert.Equal(PersonApplicationPayloadSupport.Supported, detail.PayloadSupport);
        // A Received stage and the default role allow exactly these three actions, in this order.
        Assert.Equal([PersonApplicationCapability.Approve, PersonApplicationCapability.Reject, PersonApplicationCapability.CorrectApplicationType], detail.Capabilities);
        Assert.IsType<Result<PersonApplicationHistoryPageDto>.Succeeded>(await service.GetHistoryAsync(Id, 0, 20));
        Assert.IsType<ResultFailure.NotFoundFailure>(Failure(await service.GetAsync(Guid.NewGuid())));
        Assert.IsType<ResultFailure.NotFoundFailure>(Failure(await service.GetHistoryAsync(Guid.NewGuid(), 0, 20)));
        // The surrounding and doubled spaces are dropped and the text is split into the two terms
        // checked below.
        await service.SearchCertifiedPeopleAsync("  Kari  Nordmann ", 10);
        await query.Received().SearchCertifiedPeopleAsync(Arg.Is<IReadOnlyList<string>>(terms => terms.SequenceEqual(new[] { "Kari", "Nordmann" })), 10);
    }

    [Fact]
    public async Task The_reads_refuse_bad_paging_search_and_enum_values()
    {
        var service = ports.Resolve<PersonApplicationReadService>();
        // Each property is out of range: Skip is negative, Take is zero, Search has 201
        // characters, and both enums get the undefined value 99.
        var queue = (ResultFailure.ValidationFailure)Failure(await service.ListAsync(new()
        {
            Skip = -1, Take = 0, Search = new string('s', 201), Stage = (PersonApplicationStage)99, SortField = (PersonApplicationQueueSortField)99
        }));

        // The error keys are sorted so the assertion does not depend on the order in which the
        // service adds them.
        Assert.Equal(["Search", "Skip", "SortField", "Stage", "Take"], queue.Errors.Keys.Order());
        // A page size of 201 is refused, while 20 passed in the previous test.
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.GetHistoryAsync(Id, 0, 201)));
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.SearchCertifiedPeopleAsync("   ", 10)));
        // All three refusals happen before the query port is touched.
        Assert.Empty(query.ReceivedCalls());
    }

    /// <summary>
    /// A truncated object and a JSON array are both Malformed. A well-formed object is flagged only
    /// because its schema is 2.
    /// </summary>
    [Theory]
    [InlineData("{\"person\":", 1, PersonApplicationPayloadSupport.Malformed)]
    [InlineData("[1]", 1, PersonApplicationPayloadSupport.Malformed)]
    [InlineData("{}", 2, PersonApplicationPayloadSupport.UnsupportedSchema)]
    public async Task A_payload_that_is_not_a_json_object_or_of_another_schema_is_flagged(string payload, int schemaVersion, PersonApplicationPayloadSupport expected)
    {
        query.GetDetailSourceAsync(Id, Arg.Any<ApplicationReadAccessScope>()).Returns(Source(PersonApplicationStage.Received, payload: payload, schemaVersion: schemaVersion));

        var detail = Assert.IsType<Result<PersonApplicationDetailDto>.Succeeded>(await ports.Resolve<PersonApplicationReadService>().GetAsync(Id)).Value;

        Assert.Equal(expected, detail.PayloadSupport);
    }

    [Fact]
    public void Capabilities_follow_the_stage_migration_review_archive_and_role()
    {
        // Decider role, used for every case except the last one.
        var decider = new CurrentEmployeeContext(7, ["Administrator"], null);
        IReadOnlyList<PersonApplicationCapability> Of(PersonApplicationDetailSource source, CurrentEmployeeContext? employee = null) =>
            PersonApplicationRules.Capabilities(source, employee ?? decider);

        // An approved application offers only the billing, invoicing-check and publication steps.
        // After sending, it offers only MarkPublished, and published or rejected applications
        // offer nothing.
        Assert.Equal([PersonApplicationCapability.UpdateBilling, PersonApplicationCapability.UpdateInvoicingChecks, PersonApplicationCapability.SendToPublication],
            Of(Source(PersonApplicationStage.Approved)));
        Assert.Equal([PersonApplicationCapability.MarkPublished], Of(Source(PersonApplicationStage.SentToPublication)));
        Assert.Empty(Of(Source(PersonApplicationStage.Published)));
        Assert.Empty(Of(Source(PersonApplicationStage.Rejected)));
        // A migration flag narrows a Received application to ResolveMigration alone. Archiving or
        // the "SIC-medarbeider" role removes every capability.
        Assert.Equal([PersonApplicationCapability.ResolveMigration], Of(Source(PersonApplicationStage.Received, migration: true)));
        Assert.Empty(Of(Source(PersonApplicationStage.Received, archivedAt: Now)));
        Assert.Empty(Of(Source(PersonApplicationStage.Received), new CurrentEmployeeContext(7, ["SIC-medarbeider"], null)));
    }

    [Fact]
    public async Task Approving_creates_the_numbered_certificate_grants_the_login_and_moves_the_workflow_on()
    {
        var result = await ports.Resolve<PersonApplicationCommandService>().ApproveAsync(Id, Approve(Certificate()));

        Assert.IsType<Result<PersonApplicationDetailDto>.Succeeded>(result);
        // The duplicate scope 5 is collapsed to [5, 6], the birth date arrives as year-month-day
        // text, and ApplicationDate is taken from the submission rather than from the clock.
        await approvals.Received().CreatePersonApprovalAsync(Arg.Is<PersonApprovalCreateDto>(dto =>
            dto.Number == "SV-101" && dto.BirthDate == "1980-05-17" && dto.ApprovalDisciplineId == 3 && dto.ApprovalStatusId == 1
            && dto.ScopeIds!.SequenceEqual(new[] { 5, 6 }) && dto.ApplicationDate == submission.SubmittedAt));
        await accounts.Received().GrantCertificateHolderLoginAsync(submission, 77);
        // The workflow records the new approval 77 and decider 7, and the version moves from 4 to
        // 5.
        Assert.True(submission.PersonWorkflow is { Stage: PersonApplicationStage.Approved, PersonApprovalId: 77, ApprovedByEmployeeId: 7, CertificateHandoff: PersonApplicationCertificateHandoff.NewCertificate });
        Assert.Equal(5, submission.WorkflowVersion);
    }

    [Fact]
    public async Task Approving_hands_on_to_an_existing_certified_person_or_an_existing_approval_without_a_new_number()
    {
        var service = ports.Resolve<PersonApplicationCommandService>();

        // Person 8 goes to the certified-person creation, which returns 78, and that id gets the
        // login.
        Assert.IsType<Result<PersonApplicationDetailDto>.Succeeded>(await service.ApproveAsync(Id, Approve(Certificate(existingPersonId: 8, newPerson: false))));
        await accounts.Received().GrantCertificateHolderLoginAsync(submission, 78);

        // Resets the workflow to Received, because the first approval moved it on. The command
        // below uses version 5, since that approval raised the version.
        submission.PersonWorkflow = PersonApplicationWorkflow.Start(Now, null, null);
        Assert.IsType<Result<PersonApplicationDetailDto>.Succeeded>(await service.ApproveAsync(Id, Approve(null, version: 5, existingApprovalId: 55)));
        await accounts.Received().GrantCertificateHolderLoginAsync(submission, 55);
        Assert.Equal(PersonApplicationCertificateHandoff.ExistingApproval, submission.PersonWorkflow.CertificateHandoff);
        // The certified-person approval claims a number and the existing-approval handoff claims
        // none, so exactly one claim is made.
        await numbers.Received(1).ClaimNextAsync(Arg.Any<int>(), Arg.Any<PersonApprovalNumberClaimOrigin>());
    }

    /// <summary>
    /// Each row pairs a command with its single expected error key. The cases are: no certificate
    /// for NewCertificate, standard 12 outside discipline 3, scope 100, both or neither person
    /// given, unknown country 1, person 9 answering false, unknown person 10, and unknown
    /// certificate 56.
    /// </summary>
    public static TheoryData<string, ApprovePersonApplicationCommand> InvalidApprovals => new()
    {
        { "NewCertificate", Approve(null) },
        { "StandardId", Approve(Certificate(standardId: 12)) },
        { "ScopeIds", Approve(Certificate(scopeId: 100)) },
        { "NewPerson", Approve(Certificate(existingPersonId: 8)) },
        { "NewPerson", Approve(Certificate(newPerson: false)) },
        { "CountryId", Approve(Certificate(countryId: 1)) },
        { "ExistingCertifiedPersonId", Approve(Certificate(existingPersonId: 9, newPerson: false)) },
        { "ExistingCertifiedPersonId", Approve(Certificate(existingPersonId: 10, newPerson: false)) },
        { "ExistingPersonApprovalId", Approve(null, existingApprovalId: 56) }
    };

    [Theory]
    [MemberData(nameof(InvalidApprovals))]
    public async Task Approving_refuses_certificate_input_that_the_references_do_not_back(string field, ApprovePersonApplicationCommand command)
    {
        var failure = Failure(await ports.Resolve<PersonApplicationCommandService>().ApproveAsync(Id, command));

        // Exactly one key is reported, the workflow stays Received at version 4, and no login is
        // granted.
        Assert.Equal([field], ((ResultFailure.ValidationFailure)failure).Errors!.Keys);
        Assert.Equal(PersonApplicationStage.Received, submission.PersonWorkflow!.Stage);
        Assert.Equal(4, submission.WorkflowVersion);
        await accounts.DidNotReceiveWithAnyArgs().GrantCertificateHolderLoginAsync(default!, default);
    }

    [Fact]
    public async Task Approving_refuses_a_stale_version_an_unknown_type_an_exhausted_number_series_and_a_write_conflict()
    {
        var service = ports.Resolve<PersonApplicationCommandService>();

        // Version 3 against the stored 4 is a conflict.
        Assert.IsType<ResultFailure.ConflictFailure>(Failure(await service.ApproveAsync(Id, Approve(Certificate(), version: 3))));
        // From here on the number series reports Exhausted, which is also a conflict.
        numbers.ClaimNextAsync(3, PersonApprovalNumberClaimOrigin.PersonApplication)
            .Returns(new PersonApprovalNumberCandidate(PersonApprovalNumberCandidateStatus.Exhausted));
        Assert.IsType<ResultFailure.ConflictFailure>(Failure(await service.ApproveAsync(Id, Approve(Certificate()))));
        // An unknown subtype resolves no discipline and gives a validation failure. Together with
        // the check below, none of these three refusals creates an approval.
        submission.PersonApprovalSubtype = "Ukjent";
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.ApproveAsync(Id, Approve(Certificate()))));
        await approvals.DidNotReceiveWithAnyArgs().CreatePersonApprovalAsync(default!);

        // A write-conflict exception from the lock is turned into a ConflictFailure instead of
        // escaping the service.
        locks.ExecuteLockedAsync(Id, Arg.Any<Func<ApplicationSubmission, CancellationToken, Task<bool>>>(), Arg.Any<CancellationToken>())
            .Returns<bool>(_ => throw new PersonApplicationWriteConflictException("samtidig", new Exception()));
        Assert.IsType<ResultFailure.ConflictFailure>(Failure(await service.ApproveAsync(Id, Approve(Certificate()))));
    }

    [Fact]
    public async Task Only_deciders_decide_and_only_what_the_stage_allows()
    {
        var service = ports.Resolve<PersonApplicationCommandService>();
        // An already approved application cannot be approved again.
        query.GetDetailSourceAsync(Id, Arg.Any<ApplicationReadAccessScope>()).Returns(Source(PersonApplicationStage.Approved));
        Assert.IsType<ResultFailure.ConflictFailure>(Failure(await service.ApproveAsync(Id, Approve(Certificate()))));

        // A non-deciding role is forbidden. Neither refusal in this test reaches the lock.
        SignedIn("SIC-medarbeider");
        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.ApproveAsync(Id, Approve(Certificate()))));
        Assert.Empty(locks.ReceivedCalls());
    }

    [Fact]
    public async Task Correcting_the_type_needs_a_reason_and_a_type_of_a_discipline()
    {
        var service = ports.Resolve<PersonApplicationCommandService>();
        // Reads the submission's version at each call, so every command matches the stored
        // version.
        CorrectPersonApplicationTypeCommand Correct(string type, string reason) => new(new(submission.WorkflowVersion, Guid.NewGuid()), type, reason);

        // A blank reason and a type without a discipline are refused. In the accepted call, " Feil
        // type " is stored trimmed.
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.CorrectApplicationTypeAsync(Id, Correct("Sveiser", " "))));
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.CorrectApplicationTypeAsync(Id, Correct("Ukjent", "Feil type"))));
        Assert.IsType<Result<PersonApplicationDetailDto>.Succeeded>(await service.CorrectApplicationTypeAsync(Id, Correct("Sveiser", " Feil type ")));

        Assert.True(submission.PersonWorkflow is { HandledApplicationType: "Sveiser", TypeCorrectionReason: "Feil type", TypeCorrectedByEmployeeId: 7 });
        Assert.Equal(5, submission.WorkflowVersion);
    }
}

/// <summary>
/// Intake tests. Options, outbox and repository are faked, and the unit of work is set up with
/// RunsOperations for bool.
/// </summary>
public class PersonApplicationIntakeTests
{
    private static readonly DateTime Now = new(2026, 12, 10, 8, 0, 0, DateTimeKind.Utc);
    private readonly Ports ports = new();
    private readonly IPersonApplicationIntakeRepository repository;
    private readonly Common.Outbox.IOutboxWriter outbox;
    /// <summary>
    /// Options.Create keeps this instance as its value, so clearing Subtypes later changes what the
    /// processor sees.
    /// </summary>
    private readonly PersonApplicationNotificationOptions notifications = new()
    {
        Subtypes = ["Sveiser"], Recipients = ["person@sintef.no", "leder@sintef.no"], Template = new() { Subject = "Ny søknad", TemplateId = "t-1" }
    };

    public PersonApplicationIntakeTests()
    {
        repository = ports.Add<IPersonApplicationIntakeRepository>();
        // Empty answers for any arguments. Tests override them with specific arguments for the
        // pages they need.
        repository.FindPendingNotificationsAsync(default!, default!, default).ReturnsForAnyArgs(Array.Empty<PersonApplicationPendingNotification>());
        repository.FindUninitializedAsync(default!, default).ReturnsForAnyArgs(Array.Empty<PersonApplicationIntakeCandidate>());
        outbox = ports.Add<Common.Outbox.IOutboxWriter>();
        ports.Add<Common.Transactions.IUnitOfWork>().RunsOperations<bool>();
        ports.With(Microsoft.Extensions.Options.Options.Create(notifications)).With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(Now)));
    }

    [Fact]
    public async Task Intake_starts_the_workflows_batch_by_batch_and_sends_review_to_legacy_approvals_that_are_no_person_certificates()
    {
        // The first page is exactly BatchSize long. The second page is keyed by the cursor built
        // from the last candidate's SubmittedAt and Id, and holds one more candidate.
        var first = Enumerable.Range(0, PersonApplicationIntakeProcessor.BatchSize)
            .Select(i => new PersonApplicationIntakeCandidate(Guid.NewGuid(), Now.AddMinutes(-i - 10))).ToList();
        var last = new PersonApplicationIntakeCandidate(Guid.NewGuid(), Now);
        repository.FindUninitializedAsync(PersonApplicationIntakeCursor.Start, PersonApplicationIntakeProcessor.BatchSize).Returns(first);
        repository.FindUninitializedAsync(new PersonApplicationIntakeCursor(first[^1].SubmittedAt, first[^1].Id), PersonApplicationIntakeProcessor.BatchSize).Returns([last]);
        var submissions = first.Append(last).ToDictionary(c => c.Id, c => new ApplicationSubmission { Id = c.Id });
        repository.LoadForInitializationAsync(Arg.Any<Guid>()).Returns(call => submissions[call.Arg<Guid>()]);
        // Legacy approval 40 is a person certificate, so its workflow should start Approved.
        // Approval 41 is not, so it should need migration review.
        submissions[first[0].Id].ProcessedApprovalId = 40;
        submissions[first[1].Id].ProcessedApprovalId = 41;
        repository.IsPersonCertificateAsync(40).Returns(true);
        // A workflow that has already started should be left as the same instance.
        var started = submissions[first[2].Id].PersonWorkflow = PersonApplicationWorkflow.Start(Now, null, null);

        var result = await ports.Resolve<PersonApplicationIntakeProcessor>().ProcessAsync();

        // The first count equals BatchSize even though one of the BatchSize + 1 candidates had
        // already started.
        Assert.Equal(new PersonApplicationIntakeResult(PersonApplicationIntakeProcessor.BatchSize, 1, 0), result);
        Assert.True(submissions[first[0].Id].PersonWorkflow is { Stage: PersonApplicationStage.Approved, PersonApprovalId: 40, RequiresMigrationReview: false });
        Assert.True(submissions[first[1].Id].PersonWorkflow is { Stage: PersonApplicationStage.Received, RequiresMigrationReview: true, PersonApprovalId: null });
        Assert.Same(started, submissions[first[2].Id].PersonWorkflow);
        Assert.True(submissions[last.Id].PersonWorkflow is { Stage: PersonApplicationStage.Received, RequiresMigrationReview: false, InitializedAt: var at } && at == Now);
        // Tracking is cleared twice, matching the two non-empty pages in this run.
        repository.Received(2).ClearTracking();
    }

    [Fact]
    public async Task Pending_notifications_of_the_configured_subtypes_go_to_each_recipient_once()
    {
        var pending = new PersonApplicationPendingNotification(Guid.NewGuid(), Now, "P-9", "Sveiser", "Kari Nordmann");
        var sent = new PersonApplicationPendingNotification(Guid.NewGuid(), Now, "P-10", "Sveiser", "Ola Nordmann");
        repository.FindPendingNotificationsAsync(PersonApplicationIntakeCursor.Start, Arg.Is<IReadOnlyCollection<string>>(s => s.SequenceEqual(new[] { "Sveiser" })), PersonApplicationIntakeProcessor.BatchSize)
            .Returns([pending, sent]);
        var workflow = PersonApplicationWorkflow.Start(Now, null, null);
        var alreadySent = PersonApplicationWorkflow.Start(Now, null, null);
        // Marking this workflow as sent makes the processor skip its notification.
        alreadySent.MarkNotificationSent(Now.AddHours(-1));
        repository.LoadPendingNotificationAsync(pending.Id).Returns(workflow);
        repository.LoadPendingNotificationAsync(sent.Id).Returns(alreadySent);
        var processor = ports.Resolve<PersonApplicationIntakeProcessor>();

        Assert.Equal(1, (await processor.ProcessAsync()).Notified);

        // Two mails for the same submission, one per configured recipient, and none for the
        // already-sent one. The outbox is saved once for the whole run.
        outbox.Received(2).EnqueueTemplateEmail(Arg.Is<Common.Outbox.OutboxTemplateEmailPayload>(mail => mail.TemplateId == "t-1" && mail.Data["submissionNumber"] == "P-9"));
        await outbox.Received(1).SaveStagedAsync(Arg.Any<CancellationToken>());
        Assert.Equal(Now, workflow.NotificationSentAt);

        // With no configured subtypes, nothing is notified.
        notifications.Subtypes.Clear();
        Assert.Equal(0, (await processor.ProcessAsync()).Notified);
    }
}
