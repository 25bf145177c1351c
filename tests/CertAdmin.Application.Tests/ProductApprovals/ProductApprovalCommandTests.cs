/*
 * Tests the product approval create and update use cases resolved from the real AddApplication
 * registrations, with the repository, number allocator, details query, event publisher, employee
 * resolver and unit of work replaced by NSubstitute fakes. The constructor's defaults report every
 * reference as found and sign in employee 7, so each test overrides only the input it wants to
 * fail. Tests then check three things: which Result variant comes back, what the fakes received,
 * and how the tracked ProductApproval entity was changed. The create tests cover allocated and
 * typed-in numbers, the indexing queue and the failure texts. The update tests cover status
 * propagation, valid-to extension and refusals.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.ProductApprovals.CreateProductApproval;
using CertAdmin.Application.Features.ProductApprovals.Indexing;
using CertAdmin.Application.Features.ProductApprovals.UpdateProductApproval;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.ProductApprovals;

public class ProductApprovalCommandTests
{
    /// <summary>
    /// The baseline reference state for all tests: both flags are true and every collection is
    /// empty. Tests build a failing state from it with a with-expression, for example a
    /// MissingCompanyIds entry or HolderContactBelongsToHolder set to false.
    /// </summary>
    private static readonly ProductApprovalReferenceState AllFound = new(true, true, [], [], [], [], [], []);
    private readonly IProductApprovalRepository repository = Substitute.For<IProductApprovalRepository>();
    private readonly IApprovalNumberAllocator allocator = Substitute.For<IApprovalNumberAllocator>();
    private readonly IProductApprovalDetailsQuery details = Substitute.For<IProductApprovalDetailsQuery>();
    private readonly IApprovalUpdateEventPublisher events = Substitute.For<IApprovalUpdateEventPublisher>();
    private readonly ICurrentEmployeeResolver resolver = Substitute.For<ICurrentEmployeeResolver>();
    /// <summary>
    /// Built once per test class instance, and xUnit creates a new instance for each test, so the
    /// fakes and their configured returns never leak between tests.
    /// </summary>
    private readonly IServiceProvider provider;

    public ProductApprovalCommandTests()
    {
        // The use cases are always called with the default CancellationToken, so stubbing with
        // default matches their calls.
        repository.GetReferenceStateAsync(Arg.Any<ProductApprovalReferenceQuery>(), default).Returns(AllFound);
        details.GetProductApprovalAsync(Arg.Any<int>(), default).Returns(new ProductApprovalDto());
        // Employee ID 7 is the value the update tests later expect SaveAsync to receive as its
        // employee argument.
        resolver.ResolveCurrentEmployeeResultAsync(default).Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(7, ["SIC-medarbeider"], null))));
        // The fake unit of work is set up for both operation result types, Result<int> and
        // Result<ProductApprovalUpdateMutation>, which cover the create and update paths.
        var unitOfWork = Substitute.For<IUnitOfWork>().RunsOperations<Result<int>>().RunsOperations<Result<ProductApprovalUpdateMutation>>();
        // The fakes are registered after AddApplication; GetRequiredService returns the last
        // registration for a service type, so the fakes replace any real implementations of these
        // interfaces.
        provider = new ServiceCollection().AddApplication()
            .AddSingleton(repository).AddSingleton(allocator).AddSingleton(details).AddSingleton(events)
            .AddSingleton(resolver).AddSingleton(unitOfWork).BuildServiceProvider();
    }

    /// <summary>
    /// Each call opens a new scope, but the singletons are shared across scopes: the fakes and the
    /// indexing queue the create test reads. That test can therefore see an item queued while a use
    /// case ran in a different scope.
    /// </summary>
    private T Resolve<T>() where T : notnull => provider.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Builds the create request used by most tests. A null number asks the use case to allocate
    /// one. Company 5 is nested inside the product value, and product group 8 is listed twice so
    /// the tests can check that it arrives once.
    /// </summary>
    private static ProductApprovalCreateDto Create(ApprovalTypeId type, string? number = null) => new()
    {
        ApprovalTypeId = type, Number = number, ApprovalStatusId = 1, ControlProjectId = 3,
        Products = [new ProductApprovalProductValue(null, "Dør", "Door", [5])], ProductGroupIds = [8, 8]
    };

    [Fact]
    public async Task Create_allocates_a_number_saves_indexes_and_announces_the_approval()
    {
        allocator.AllocateNextProductApprovalNumberAsync(ApprovalTypeId.TE, default).Returns("TE-2041");
        ProductApproval? added = null;
        // Arg.Do captures the entity handed to AddAsync so its fields can be checked; 41 is the
        // new approval ID the use case should pass on.
        repository.AddAsync(Arg.Do<ProductApproval>(a => added = a), Arg.Any<ProductApprovalCreateRelationValues>(), default).Returns(41);

        var result = await Resolve<CreateProductApprovalUseCase>().ExecuteAsync(Create(ApprovalTypeId.TE), default);

        Assert.Equal(41, Assert.IsType<Result<ProductApprovalCreateMutationResult>.Succeeded>(result).Value.ApprovalId);
        Assert.Equal(("TE-2041", ApprovalTypeId.TE, 3), (added!.Number, added.ApprovalTypeId, added.ControlProjectId!.Value));
        // For a create, the reference query carries no approval ID. It takes its companies from
        // the products, and the duplicate group 8 collapses to a single entry.
        await repository.Received(1).GetReferenceStateAsync(Arg.Is<ProductApprovalReferenceQuery>(q =>
            q.ApprovalId == null && q.CompanyIds.SequenceEqual(new[] { 5 }) && q.ProductGroupIds.SequenceEqual(new[] { 8 })), default);
        // A number from the allocator skips the availability check; only typed-in numbers are
        // checked.
        await repository.DidNotReceiveWithAnyArgs().EnsureNumberIsAvailableAsync(default, default!, default, default);
        await repository.Received(1).AddAsync(added, Arg.Is<ProductApprovalCreateRelationValues>(r => r.ProductGroupIds.SequenceEqual(new[] { 8 })), default);
        await events.Received(1).PublishApprovalUpdateEventAsync(41, default);
        // The queue item pairs the new ID with the "ProductApprovalCreate" reason, which shows
        // that ExecuteAsync queues indexing after the save.
        var queued = await Resolve<IProductApprovalIndexingQueue>().ReadAllAsync(default).FirstAsync();
        Assert.Equal(new ProductApprovalIndexingWorkItem(41, "ProductApprovalCreate"), queued);
    }

    [Fact]
    public async Task Create_within_the_callers_transaction_checks_a_typed_in_number_and_opens_no_transaction()
    {
        repository.AddAsync(Arg.Any<ProductApproval>(), Arg.Any<ProductApprovalCreateRelationValues>(), default).Returns(42);

        // ND takes a typed-in number. The padded " ND-7 " must reach the availability check
        // trimmed to "ND-7", with a null approval ID because there is no existing approval to
        // exclude.
        var result = await Resolve<CreateProductApprovalUseCase>().CreateWithinTransactionAsync(Create(ApprovalTypeId.ND, " ND-7 "), default);

        Assert.Equal(42, Assert.IsType<Result<int>.Succeeded>(result).Value);
        await repository.Received(1).EnsureNumberIsAvailableAsync(ApprovalTypeId.ND, "ND-7", null, default);
        await allocator.DidNotReceiveWithAnyArgs().AllocateNextProductApprovalNumberAsync(default, default);
        // The unit of work received no calls at all: CreateWithinTransactionAsync relies on the
        // caller's transaction.
        Assert.Empty(provider.GetRequiredService<IUnitOfWork>().ReceivedCalls());
    }

    [Fact]
    public async Task Create_refuses_an_unsupported_type_a_missing_number_missing_references_and_a_taken_number()
    {
        var service = Resolve<CreateProductApprovalUseCase>();
        // A taken number is signalled by the availability check throwing. The test expects the
        // exception to propagate from the use case rather than come back as a Failed result.
        repository.EnsureNumberIsAvailableAsync(ApprovalTypeId.CPR, "CPR-1", null, default).Returns(_ => throw new InvalidOperationException("taken"));

        // PS is refused as a validation failure even though a number is given.
        var unsupported = (Result<int>.Failed)await service.CreateWithinTransactionAsync(Create(ApprovalTypeId.PS, "1"), default);
        // A whitespace-only number counts as missing.
        var noNumber = (Result<int>.Failed)await service.CreateWithinTransactionAsync(Create(ApprovalTypeId.ND, " "), default);
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.CreateWithinTransactionAsync(Create(ApprovalTypeId.CPR, "CPR-1"), default));
        // A later Returns replaces the earlier stub, so only the request that follows sees company
        // 5 reported missing; the failure text lists that ID.
        repository.GetReferenceStateAsync(Arg.Any<ProductApprovalReferenceQuery>(), default).Returns(AllFound with { MissingCompanyIds = [5] });
        var missingCompany = (Result<int>.Failed)await service.CreateWithinTransactionAsync(Create(ApprovalTypeId.TE), default);

        Assert.IsType<ResultFailure.ValidationFailure>(unsupported.Failure);
        Assert.Equal("Godkjenningsnummer må fylles ut.", noNumber.Failure.Detail);
        Assert.Equal("Fant ikke selskaper med ID: 5.", missingCompany.Failure.Detail);
        // None of the four refused requests reaches AddAsync, including the one whose check threw.
        await repository.DidNotReceiveWithAnyArgs().AddAsync(default!, default!, default);
    }

    [Fact]
    public async Task Update_saves_the_change_propagates_the_status_and_reindexes()
    {
        // Status 1, under revision, valid to 2026-01-01; these starting values decide the
        // propagation and extension asserted below.
        var approval = new ProductApproval { ApprovalTypeId = ApprovalTypeId.TE, Number = "TE-1", ApprovalStatusId = 1, UnderRevision = true, ValidToDate = new DateTime(2026, 1, 1) };
        repository.GetByIdAsync(9, default).Returns(approval);
        ProductApprovalStatusPropagation? propagation = null;
        ProductApprovalValidToExtensionChange? extension = null;
        // Captures the status propagation and valid-to extension objects the use case passes to
        // SaveAsync. The mutation it returns names approval 9 and related approvals 11 and 12.
        repository.SaveAsync(approval, Arg.Any<ProductApprovalUpdateRelationValues>(), 7, Arg.Do<ProductApprovalStatusPropagation>(p => propagation = p),
                Arg.Do<ProductApprovalValidToExtensionChange>(e => extension = e), default)
            .Returns(Result.Success(new ProductApprovalUpdateMutation(9, [11, 12])));
        // Status goes from 1 to 2, UnderRevision stays true, and the valid-to date moves later, to
        // 2031.
        var request = new ProductApprovalUpdateDto { Number = " TE-1 ", ApprovalStatusId = 2, UnderRevision = true, ValidToDate = new DateTime(2031, 1, 1) };

        Assert.IsType<Result<ProductApprovalDto>.Succeeded>(await Resolve<UpdateProductApprovalUseCase>().ExecuteAsync(new UpdateProductApprovalCommand(9, request), default));

        // StatusChanged is true because 1 became 2, and UnderRevisionChanged is false because true
        // stayed true. The tracked entity itself now holds status 2.
        Assert.Equal((true, false, 2), (propagation!.StatusChanged, propagation.UnderRevisionChanged, approval.ApprovalStatusId));
        // The extension runs from the old date (2026-01-01) to the new one (2031-01-01) because
        // the approval is under revision and the new date is later.
        Assert.Equal((new DateTime(2026, 1, 1), new DateTime(2031, 1, 1)), (extension!.FromDate!.Value, extension.ToDate!.Value));
        // The update passes its own ID 9, so the approval's current number does not count as taken
        // by itself; the check also receives the trimmed "TE-1".
        await repository.Received(1).EnsureNumberIsAvailableAsync(ApprovalTypeId.TE, "TE-1", 9, default);
        // Update events go out for the related IDs returned by SaveAsync as well as for the
        // approval itself.
        await events.Received(1).PublishApprovalUpdateEventAsync(11, default);
        await events.Received(1).PublishApprovalUpdateEventAsync(9, default);
    }

    [Fact]
    public async Task Update_keeps_an_allocated_number_and_refuses_a_blank_typed_one()
    {
        // VA takes an allocated number. An update request with no Number must leave "VA-501" as it
        // is instead of treating the number as blank.
        var allocated = new ProductApproval { ApprovalTypeId = ApprovalTypeId.VA, Number = "VA-501" };
        repository.GetByIdAsync(9, default).Returns(allocated);
        // ND takes a typed-in number, so the whitespace-only number sent for approval 10 is
        // refused.
        repository.GetByIdAsync(10, default).Returns(new ProductApproval { ApprovalTypeId = ApprovalTypeId.ND, Number = "ND-3" });
        repository.SaveAsync(default!, default!, default, default!, default!, default).ReturnsForAnyArgs(Result.Success(new ProductApprovalUpdateMutation(9, [])));
        var service = Resolve<UpdateProductApprovalUseCase>();

        await service.ExecuteAsync(new UpdateProductApprovalCommand(9, new ProductApprovalUpdateDto { ApprovalStatusId = 1 }), default);
        var blank = (Result<ProductApprovalDto>.Failed)await service.ExecuteAsync(
            new UpdateProductApprovalCommand(10, new ProductApprovalUpdateDto { Number = "   ", ApprovalStatusId = 1 }), default);

        Assert.Equal("VA-501", allocated.Number);
        Assert.Equal("Godkjenningsnummer må fylles ut.", blank.Failure.Detail);
        // Only approval 9 is saved; the refused ND update never reaches SaveAsync.
        await repository.Received(1).SaveAsync(allocated, Arg.Any<ProductApprovalUpdateRelationValues>(), 7, Arg.Any<ProductApprovalStatusPropagation>(),
            Arg.Any<ProductApprovalValidToExtensionChange>(), default);
    }

    [Fact]
    public void A_later_valid_to_date_is_an_extension_only_under_revision()
    {
        var approval = new ProductApproval { ValidToDate = new DateTime(2026, 1, 1) };

        // Case 1: a later date without revision is not an extension. Case 2: an earlier date under
        // revision is not one either. Case 3: only a later date while under revision is an
        // extension.
        Assert.False(approval.CaptureValidToExtension(new DateTime(2030, 1, 1), underRevision: false).IsExtension);
        Assert.False(approval.CaptureValidToExtension(new DateTime(2025, 1, 1), underRevision: true).IsExtension);
        Assert.True(approval.CaptureValidToExtension(new DateTime(2030, 1, 1), underRevision: true).IsExtension);
    }

    [Fact]
    public async Task Update_refuses_an_unknown_approval_an_unchosen_status_and_a_contact_of_another_holder()
    {
        // Only ID 9 is stubbed; the request for ID 8 is expected to come back as NotFoundFailure.
        repository.GetByIdAsync(9, default).Returns(new ProductApproval());
        var service = Resolve<UpdateProductApprovalUseCase>();

        var unknown = (Result<ProductApprovalDto>.Failed)await service.ExecuteAsync(new UpdateProductApprovalCommand(8, new ProductApprovalUpdateDto { ApprovalStatusId = 1 }), default);
        // An update request with no ApprovalStatusId is refused with the status-required text.
        var noStatus = (Result<ProductApprovalDto>.Failed)await service.ExecuteAsync(new UpdateProductApprovalCommand(9, new ProductApprovalUpdateDto()), default);
        // The reference state now says contact 3 does not belong to holder 2.
        repository.GetReferenceStateAsync(Arg.Any<ProductApprovalReferenceQuery>(), default).Returns(AllFound with { HolderContactBelongsToHolder = false });
        var foreignContact = (Result<ProductApprovalDto>.Failed)await service.ExecuteAsync(
            new UpdateProductApprovalCommand(9, new ProductApprovalUpdateDto { ApprovalStatusId = 1, HolderId = 2, HolderContactId = 3 }), default);

        Assert.IsType<ResultFailure.NotFoundFailure>(unknown.Failure);
        Assert.Equal("Status må være valgt.", noStatus.Failure.Detail);
        Assert.Equal("Kontaktpersonen tilhører ikke innehaveren.", foreignContact.Failure.Detail);
        // None of the three refusals reaches SaveAsync.
        await repository.DidNotReceiveWithAnyArgs().SaveAsync(default!, default!, default, default!, default!, default);
    }
}
