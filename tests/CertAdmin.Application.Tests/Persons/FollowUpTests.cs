/*
 * Tests the follow-up services and the planned-date rule. Covered are the read, single-mutation,
 * yearly bulk-creation and bulk-update services, each resolved through Composition with
 * NSubstitute ports registered as singletons and a fake clock fixed at 09:00 UTC on 15 June 2026.
 * Each test sets a port's answers, calls the service, then checks the Result variant and what
 * reached the repositories, such as the entity captured from Add or AddRange and whether
 * SaveChangesAsync ran. Calls left unconfigured return the substitute's default answer, and
 * several tests rely on that to reach the not-found and refused paths. One test calls the static
 * FollowUp.GetPlannedDates directly to fix its date spacing.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.FollowUps;
using CertAdmin.Domain.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Time.Testing;

namespace CertAdmin.Application.Tests.Persons;

public class FollowUpTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test starts with fresh substitutes
    /// and no configured answers or recorded calls from other tests.
    /// </summary>
    private readonly IFollowUpQuery query = Substitute.For<IFollowUpQuery>();
    private readonly IFollowUpReferenceQuery references = Substitute.For<IFollowUpReferenceQuery>();
    private readonly IFollowUpMutationRepository mutations = Substitute.For<IFollowUpMutationRepository>();
    private readonly IFollowUpScheduleQuery schedule = Substitute.For<IFollowUpScheduleQuery>();
    private readonly IFollowUpBulkCreationRepository bulkCreation = Substitute.For<IFollowUpBulkCreationRepository>();
    private readonly IFollowUpBulkUpdateQuery bulkQuery = Substitute.For<IFollowUpBulkUpdateQuery>();
    private readonly IFollowUpBulkUpdateRepository bulkUpdate = Substitute.For<IFollowUpBulkUpdateRepository>();
    /// <summary>
    /// The expected done date. The fake clock runs nine hours into this day, so a DoneDate equal to
    /// Today shows the service keeps only the date part of the clock's time.
    /// </summary>
    private static readonly DateTime Today = new(2026, 6, 15);

    /// <summary>
    /// Each service under test gets all seven substitutes plus the fake clock, so a test sees every
    /// call the service makes on any of these ports.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(query).AddSingleton(references).AddSingleton(mutations).AddSingleton(schedule)
        .AddSingleton(bulkCreation).AddSingleton(bulkQuery).AddSingleton(bulkUpdate)
        .AddSingleton<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(Today.AddHours(9), TimeSpan.Zero))));

    /// <summary>
    /// Builds a reference state in which every check passes except the two that can be switched
    /// off. Its default result id 4 is what a created follow-up gets when the request names no
    /// result.
    /// </summary>
    private static FollowUpReferenceState State(bool productExists = true, bool resultMatchesType = true) =>
        new(productExists, true, true, true, true, resultMatchesType, DefaultResultId: 4);

    /// <summary>
    /// The shared request uses product 1, type 2 and officer 3, planned for 1 July 2026. Only Done
    /// varies between tests.
    /// </summary>
    private static FollowUpCreateUpdateDto Request(bool done = true) =>
        new() { ProductId = 1, TypeId = 2, OfficerId = 3, PlannedDate = new DateTime(2026, 7, 1), Done = done };

    [Fact]
    public async Task The_overview_and_one_follow_up_are_read()
    {
        // Only manager 3 for 2026 has an answer. The year-1899 and manager-0 calls that follow
        // must come back Failed.
        query.GetOverviewForManagerAsync(3, 2026).Returns([new FollowUpOverviewRowDto()]);
        query.GetFollowUpAsync(7).Returns(new FollowUpDetailsDto { Id = 7 });
        var service = Resolve<FollowUpReadService>();

        Assert.Single(Assert.IsType<Result<List<FollowUpOverviewRowDto>>.Succeeded>(await service.GetOverviewForManagerAsync(3, 2026)).Value);
        Assert.IsType<Result<List<FollowUpOverviewRowDto>>.Failed>(await service.GetOverviewForManagerAsync(3, 1899));
        Assert.IsType<Result<List<FollowUpOverviewRowDto>>.Failed>(await service.GetOverviewForManagerAsync(0, 2026));
        Assert.IsType<Result<FollowUpDetailsDto>.Succeeded>(await service.GetFollowUpAsync(7));
        // Follow-up 8 has no configured answer, so the read service has to turn the query's
        // default answer into Failed.
        Assert.IsType<Result<FollowUpDetailsDto>.Failed>(await service.GetFollowUpAsync(8));
    }

    [Fact]
    public async Task Create_applies_the_details_with_todays_done_date_and_the_default_result()
    {
        references.GetReferenceStateAsync(Arg.Any<FollowUpReferenceRequest>()).Returns(State());
        FollowUp? added = null;
        // Captures the entity passed to Add and gives it Id 12. The service can then reread the
        // details by that id, which is configured on the next line.
        mutations.Add(Arg.Do<FollowUp>(f => { added = f; f.Id = 12; }));
        query.GetFollowUpAsync(12).Returns(new FollowUpDetailsDto { Id = 12 });

        var result = await Resolve<FollowUpMutationService>().CreateFollowUpAsync(Request());

        Assert.Equal(12, Assert.IsType<Result<FollowUpDetailsDto>.Succeeded>(result).Value.Id);
        // The saved entity carries the request's ids. Its DoneDate is the clock's date, 15 June
        // 2026, because Done is true, and its ResultId is the state's default 4.
        Assert.Equal((1, 2, 3, Today, 4), (added!.ProductId, added.TypeId, added.OfficerId!.Value, added.DoneDate!.Value, added.ResultId!.Value));
        await mutations.Received(1).SaveChangesAsync();
    }

    [Fact]
    public async Task Reference_checks_refuse_a_missing_product_or_a_foreign_result_and_no_answer_is_a_missing_product()
    {
        var service = Resolve<FollowUpMutationService>();
        // No reference state is configured yet, so the query returns its default. The service must
        // report that as a missing product 1 rather than fail in some other way.
        var noState = (Result<FollowUpDetailsDto>.Failed)await service.CreateFollowUpAsync(Request());
        references.GetReferenceStateAsync(Arg.Any<FollowUpReferenceRequest>()).Returns(State(resultMatchesType: false));
        var foreignResult = (Result<FollowUpDetailsDto>.Failed)await service.CreateFollowUpAsync(Request());

        Assert.Equal("Fant ikke produkt med ID 1.", noState.Failure.Detail);
        Assert.Equal("Valgt resultat tilhører ikke valgt aktivitetstype.", foreignResult.Failure.Detail);
        // Neither refused create may add an entity.
        mutations.DidNotReceiveWithAnyArgs().Add(default!);
    }

    [Fact]
    public async Task Update_and_delete_work_on_a_known_follow_up_only()
    {
        var existing = new FollowUp { Id = 5 };
        // Only id 5 can be loaded for update. The update and delete of id 6 therefore have to fail
        // before touching the repository.
        mutations.GetForUpdateAsync(5).Returns(existing);
        references.GetReferenceStateAsync(Arg.Any<FollowUpReferenceRequest>()).Returns(State());
        query.GetFollowUpAsync(5).Returns(new FollowUpDetailsDto { Id = 5 });
        var service = Resolve<FollowUpMutationService>();

        Assert.IsType<Result<FollowUpDetailsDto>.Succeeded>(await service.UpdateFollowUpAsync(5, Request(done: false)));
        // An update with Done false leaves DoneDate unset.
        Assert.Null(existing.DoneDate);
        Assert.IsType<Result<FollowUpDetailsDto>.Failed>(await service.UpdateFollowUpAsync(6, Request()));
        Assert.IsType<Result.Succeeded>(await service.DeleteFollowUpAsync(5));
        Assert.IsType<Result.Failed>(await service.DeleteFollowUpAsync(6));
        // Remove ran exactly once and only with the loaded entity, so the failed delete of id 6
        // removed nothing.
        mutations.Received(1).Remove(existing);
    }

    [Fact]
    public void Planned_dates_are_spaced_by_frequency_and_interval_from_the_issued_date()
    {
        // Frequency 2 splits the year into two dates six months apart, keeping the issued day and
        // month: 10 March and 10 September 2026.
        Assert.Equal([new DateTime(2026, 3, 10), new DateTime(2026, 9, 10)],
            FollowUp.GetPlannedDates(1, frequency: 2, interval: 1, new DateTime(2020, 3, 10), 2026));
        // With interval 2 from 2021, 2026 is five years on and gets nothing, while 2027 is six
        // years on and gets 1 May. Dates fall only in years a whole number of intervals after
        // issue.
        Assert.Empty(FollowUp.GetPlannedDates(1, frequency: 1, interval: 2, new DateTime(2021, 5, 1), 2026));
        Assert.Equal([new DateTime(2027, 5, 1)], FollowUp.GetPlannedDates(1, 1, 2, new DateTime(2021, 5, 1), 2027));
        // With no issued date the single yearly date falls on 1 January. A first argument of 0
        // yields no dates at all.
        Assert.Equal([new DateTime(2026, 1, 1)], FollowUp.GetPlannedDates(1, 1, 1, null, 2026));
        Assert.Empty(FollowUp.GetPlannedDates(0, 1, 1, null, 2026));
        Assert.Equal(5, FollowUp.GetPlannedDates(1, frequency: 5, interval: 1, null, 2026).Count());
        // Even at 24 a year, every planned date is different from the others.
        Assert.Equal(24, FollowUp.GetPlannedDates(1, frequency: 24, interval: 1, null, 2026).Distinct().Count());
    }

    [Fact]
    public async Task A_years_plan_gives_documentation_control_and_expiry_follow_ups_once_each()
    {
        // Product 10 lists 20 twice and product 11 lists nothing. The expected control-project
        // count of 1 matches the single distinct value 20.
        var products = new List<FollowUpScheduleProduct> { new(10, [20, 20]), new(11, []) };
        var approval = new FollowUpScheduleApproval(1, 7, new DateTime(2020, 4, 1), new DateTime(2026, 11, 30),
            1, 1, 1, 2, 2, 1, products);
        // A copy of the same approval with id 2 whose certificate expired on 1 January 2025. The
        // expected totals show it adds no follow-ups for 2026.
        var lastYears = approval with { ApprovalId = 2, CertificateExpirationDate = new DateTime(2025, 1, 1) };
        // Manager 3 is known and 2026 has no follow-ups yet. The map gives type 1 a default result
        // of 100.
        schedule.GetCreateAllStateAsync(3, 2026).Returns(new FollowUpCreateAllState(true, false, [approval, lastYears],
            new Dictionary<int, int?> { [1] = 100 }));
        IReadOnlyCollection<FollowUp>? created = null;
        bulkCreation.AddRange(Arg.Do<IReadOnlyCollection<FollowUp>>(f => created = f));
        var service = Resolve<FollowUpBulkCreationService>();
        var request = new FollowUpCreateAllDto { ProjectManagerId = 3, Year = 2026 };

        // Preview and create run on the same state, and the preview count must equal what is
        // actually created.
        var preview = Assert.IsType<Result<FollowUpCreateAllPreviewDto>.Succeeded>(await service.PreviewCreateAllFollowUpsAsync(request)).Value;
        var result = Assert.IsType<Result<FollowUpCreateAllResultDto>.Succeeded>(await service.CreateAllFollowUpsAsync(request)).Value;

        // Eight follow-ups come from four per product for the two products. Each product gets
        // types 1, 2, 2 and 5, as the next assertion shows for product 10.
        Assert.Equal((8, 8, 2, 1), (preview.FollowUpsCount, result.CreatedCount, result.ProductsCount, result.ControlProjectsCount));
        Assert.Equal([1, 2, 2, 5], created!.Where(f => f.ProductId == 10).Select(f => f.TypeId).Order());
        // Every type-1 follow-up takes the default result that the state maps to type 1.
        Assert.All(created!.Where(f => f.TypeId == 1), f => Assert.Equal(100, f.ResultId));
        // The type-5 follow-up is planned on the certificate's expiration date, 30 November 2026.
        Assert.Equal(new DateTime(2026, 11, 30), created!.Single(f => f is { TypeId: 5, ProductId: 11 }).PlannedDate);
    }

    [Fact]
    public async Task A_year_that_already_has_follow_ups_or_an_unknown_manager_is_refused()
    {
        // Manager 3 already has follow-ups in 2026 and manager 4 is unknown. The first case must
        // give a conflict and the second a validation failure.
        schedule.GetCreateAllStateAsync(3, 2026).Returns(new FollowUpCreateAllState(true, true, [], new Dictionary<int, int?>()));
        schedule.GetCreateAllStateAsync(4, 2026).Returns(new FollowUpCreateAllState(false, false, [], new Dictionary<int, int?>()));
        var service = Resolve<FollowUpBulkCreationService>();

        var existing = (Result<FollowUpCreateAllResultDto>.Failed)await service.CreateAllFollowUpsAsync(new FollowUpCreateAllDto { ProjectManagerId = 3, Year = 2026 });
        var unknown = (Result<FollowUpCreateAllResultDto>.Failed)await service.CreateAllFollowUpsAsync(new FollowUpCreateAllDto { ProjectManagerId = 4, Year = 2026 });

        Assert.IsType<ResultFailure.ConflictFailure>(existing.Failure);
        Assert.IsType<ResultFailure.ValidationFailure>(unknown.Failure);
        // Neither refused run may add anything.
        bulkCreation.DidNotReceiveWithAnyArgs().AddRange(default!);
    }

    [Fact]
    public async Task A_bulk_edit_updates_the_found_follow_ups_and_reports_the_missing_ones()
    {
        var followUps = new List<FollowUp> { new() { Id = 1, TypeId = 2 }, new() { Id = 2, TypeId = 2 } };
        bulkQuery.OfficerExistsAsync(3).Returns(true);
        // Both follow-ups come back whatever ids are asked for, so only the id handling decides
        // what is reported missing.
        bulkUpdate.GetForUpdateAsync(Arg.Any<IReadOnlyCollection<int>>()).Returns(followUps);
        // No result is given in the request. Type 2 maps to result 9, which each updated follow-up
        // then takes.
        bulkQuery.GetReferencesAsync(Arg.Any<IReadOnlyCollection<int>>(), null).Returns(new FollowUpBulkUpdateReferences(null, new Dictionary<int, int?> { [2] = 9 }));
        // Duplicate 3 and negative -1 are dropped, leaving ids 1, 2 and 3. That gives
        // RequestedCount 3, and id 3 is reported missing because only 1 and 2 load.
        var request = new FollowUpBulkUpdateDto { FollowUpIds = [1, 2, 3, 3, -1], OfficerId = 3, PlannedDate = new DateTime(2026, 8, 1), Done = true };

        var result = Assert.IsType<Result<FollowUpBulkUpdateResultDto>.Succeeded>(await Resolve<FollowUpBulkUpdateService>().BulkUpdateFollowUpsAsync(request)).Value;

        Assert.Equal((3, 2), (result.RequestedCount, result.UpdatedCount));
        Assert.Equal([3], result.MissingIds);
        // Done true stamps the clock's date, and the officer and type default are set on every
        // loaded follow-up.
        Assert.All(followUps, f => Assert.Equal((Today, 9, 3), (f.DoneDate!.Value, f.ResultId!.Value, f.OfficerId!.Value)));
        await bulkUpdate.Received(1).SaveChangesAsync();
    }

    [Fact]
    public async Task A_bulk_result_must_belong_to_every_selected_type_and_the_officer_must_exist()
    {
        // An absent officer counts as existing, so the first request fails only on the result
        // check.
        bulkQuery.OfficerExistsAsync(null).Returns(true);
        bulkUpdate.GetForUpdateAsync(Arg.Any<IReadOnlyCollection<int>>()).Returns([new FollowUp { Id = 1, TypeId = 1 }, new FollowUp { Id = 2, TypeId = 2 }]);
        // Result 8 resolves to type 1 only, while the loaded follow-ups have types 1 and 2, so the
        // result cannot apply to both.
        bulkQuery.GetReferencesAsync(Arg.Any<IReadOnlyCollection<int>>(), 8).Returns(new FollowUpBulkUpdateReferences(1, new Dictionary<int, int?>()));
        var service = Resolve<FollowUpBulkUpdateService>();

        var mixed = (Result<FollowUpBulkUpdateResultDto>.Failed)await service.BulkUpdateFollowUpsAsync(new FollowUpBulkUpdateDto { FollowUpIds = [1, 2], PlannedDate = Today, ResultId = 8 });
        // Officer 5 is not configured, so OfficerExistsAsync returns false and the officer is
        // reported missing.
        var officer = (Result<FollowUpBulkUpdateResultDto>.Failed)await service.BulkUpdateFollowUpsAsync(new FollowUpBulkUpdateDto { FollowUpIds = [1], PlannedDate = Today, OfficerId = 5 });

        Assert.Equal("Valgt resultat tilhører ikke alle valgte aktivitetstyper.", mixed.Failure.Detail);
        Assert.Equal("Fant ikke saksbehandler med ID 5.", officer.Failure.Detail);
        await bulkUpdate.DidNotReceiveWithAnyArgs().SaveChangesAsync();
    }
}
