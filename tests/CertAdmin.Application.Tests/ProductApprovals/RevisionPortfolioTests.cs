/*
 * Tests three parts of the revision portfolio: the workflow service that lists portfolio rows and
 * messages, the batch use case that sets one field on many approvals, and the approval-control use
 * case that previews and then applies a batch action. Each is resolved through Composition.Resolve
 * with NSubstitute fakes for its queries, repositories, indexing queue and employee resolver. The
 * constructor signs in employee 7 as "Prosjektleder" with head-of-research ID 3. It also makes
 * approval 1 accessible and approval 2 inaccessible, and makes the store accept only dates after
 * 1900. Tests assert on Result variants, failure types and texts, changed entities, and whether
 * saves and indexing work were received.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.ProductApprovals.ApprovalControl;
using CertAdmin.Application.Features.ProductApprovals.Indexing;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute.ReturnsExtensions;

namespace CertAdmin.Application.Tests.ProductApprovals;

public class RevisionPortfolioTests
{
    private readonly IProductApprovalRevisionPortfolioQuery portfolio = Substitute.For<IProductApprovalRevisionPortfolioQuery>();
    private readonly IProductApprovalRevisionPortfolioMessageQuery messages = Substitute.For<IProductApprovalRevisionPortfolioMessageQuery>();
    private readonly IProductApprovalRevisionPortfolioMessageRepository messageRepository = Substitute.For<IProductApprovalRevisionPortfolioMessageRepository>();
    private readonly IUpdateProductApprovalRevisionPortfolioRepository updates = Substitute.For<IUpdateProductApprovalRevisionPortfolioRepository>();
    private readonly IApprovalControlQuery controlQuery = Substitute.For<IApprovalControlQuery>();
    private readonly IApprovalControlRepository control = Substitute.For<IApprovalControlRepository>();
    private readonly IProductApprovalIndexingQueue queue = Substitute.For<IProductApprovalIndexingQueue>();
    private readonly ICurrentEmployeeResolver resolver = Substitute.For<ICurrentEmployeeResolver>();

    public RevisionPortfolioTests()
    {
        // The third argument, 3, is what the portfolio test expects as the access scope's
        // HeadOfResearchId; the role does not give full access.
        SignedIn("Prosjektleder");
        portfolio.GetRevisionPortfolioApprovalAccessAsync(1, Arg.Any<RevisionPortfolioAccess>())
            .Returns(new RevisionPortfolioApprovalAccessResult(RevisionPortfolioApprovalAccessStatus.Accessible));
        portfolio.GetRevisionPortfolioApprovalAccessAsync(2, Arg.Any<RevisionPortfolioAccess>())
            .Returns(new RevisionPortfolioApprovalAccessResult(RevisionPortfolioApprovalAccessStatus.Inaccessible));
        // The store accepts a date only when its year is after 1900: 2026-03-05 passes, while
        // 1753-01-01 fails and yields a validation failure.
        updates.CanStoreDate(Arg.Any<DateTime>()).Returns(call => call.Arg<DateTime>().Year > 1900);
    }

    /// <summary>
    /// The fakes are registered through the callback, so every resolved service gets these same
    /// instances.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(portfolio).AddSingleton(messages).AddSingleton(messageRepository).AddSingleton(updates)
        .AddSingleton(controlQuery).AddSingleton(control).AddSingleton(queue).AddSingleton(resolver));

    /// <summary>
    /// Replaces the resolver stub; later calls with other roles change the signed-in employee for
    /// the rest of the test.
    /// </summary>
    private void SignedIn(params string[] roles) =>
        resolver.ResolveCurrentEmployeeResultAsync(default).Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(7, roles, 3))));

    /// <summary>
    /// Only the ID, head of research and control project vary; routing is always Automatic and the
    /// other values are fixed.
    /// </summary>
    private static ProductApprovalRevisionPortfolioApprovalFact Fact(int id, int? headOfResearchId = null, int? controlProjectId = null) =>
        new(id, headOfResearchId, RevisionPortfolioRoutingMode.Automatic, null, null, controlProjectId, 1, null, true, null);

    [Fact]
    public async Task The_portfolio_its_rows_and_messages_are_shown_within_the_employees_access()
    {
        // The list is stubbed only for a scope with employee 7, no full access and
        // head-of-research 3. If the use case built its scope otherwise, the stubbed list would
        // not be returned and Assert.Single would fail.
        portfolio.GetProductApprovalRevisionPortfolioAsync(Arg.Any<ProductApprovalRevisionPortfolioParams>(),
                Arg.Is<RevisionPortfolioQueryScope>(s => s.EmployeeId == 7 && !s.Access.HasFullAccess && s.Access.HeadOfResearchId == 3))
            .Returns([new ProductApprovalRevisionPortfolioListDto()]);
        portfolio.GetProductApprovalRevisionPortfolioRowAsync(1).Returns(new ProductApprovalRevisionPortfolioListDto { Id = 1 });
        messages.GetProductApprovalRevisionPortfolioMessagesAsync(1).Returns([new ProductApprovalRevisionPortfolioMessageDto()]);
        var service = Resolve<ProductApprovalRevisionPortfolioWorkflowService>();

        // The row and message reads follow the constructor's access stubs: approval 1 succeeds and
        // approval 2 fails.
        Assert.Single(await service.GetRevisionPortfolioAsync(new ProductApprovalRevisionPortfolioParams()));
        Assert.IsType<Result<ProductApprovalRevisionPortfolioListDto>.Succeeded>(await service.GetRevisionPortfolioRowAsync(1));
        Assert.IsType<Result<ProductApprovalRevisionPortfolioListDto>.Failed>(await service.GetRevisionPortfolioRowAsync(2));
        Assert.IsType<Result<List<ProductApprovalRevisionPortfolioMessageDto>>.Succeeded>(await service.GetRevisionPortfolioMessagesAsync(1));
        Assert.IsType<Result<List<ProductApprovalRevisionPortfolioMessageDto>>.Failed>(await service.GetRevisionPortfolioMessagesAsync(2));
    }

    [Fact]
    public async Task A_message_is_posted_trimmed_by_the_employee_and_refused_outside_the_portfolio()
    {
        // Stubbed with the trimmed text, so the padded input below matches only if the service
        // trims it before saving.
        messageRepository.CreateProductApprovalRevisionPortfolioMessageAsync(1, "Ring kunden", Arg.Is<RevisionPortfolioQueryScope>(s => s.EmployeeId == 7))
            .Returns(new ProductApprovalRevisionPortfolioMessageDto { Id = 5 });
        var service = Resolve<ProductApprovalRevisionPortfolioWorkflowService>();

        Assert.IsType<Result<ProductApprovalRevisionPortfolioMessageDto>.Succeeded>(await service.CreateRevisionPortfolioMessageAsync(1, " Ring kunden "));
        Assert.IsType<Result<ProductApprovalRevisionPortfolioMessageDto>.Failed>(await service.CreateRevisionPortfolioMessageAsync(2, "Hei"));
        // A whitespace-only message is refused as a validation failure, even for an accessible
        // approval.
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<ProductApprovalRevisionPortfolioMessageDto>.Failed)await service.CreateRevisionPortfolioMessageAsync(1, "  ")).Failure);
    }

    [Fact]
    public async Task A_batch_sets_the_field_on_each_approval_saves_and_reindexes()
    {
        var approvals = new Dictionary<int, ProductApproval> { [1] = new(), [2] = new() };
        // Approval 1 has head-of-research 7. Approval 2 has control project 4, which is in the
        // facts' set. Both must pass for the batch to save.
        updates.LoadFactsAsync(Arg.Any<IReadOnlyCollection<int>>(), Arg.Any<IReadOnlyCollection<int>>(), Arg.Any<RevisionPortfolioAccess>())
            .Returns(new UpdateProductApprovalRevisionPortfolioFacts(
                new Dictionary<int, ProductApprovalRevisionPortfolioApprovalFact> { [1] = Fact(1, headOfResearchId: 7), [2] = Fact(2, controlProjectId: 4) },
                new Dictionary<int, int?>(), new HashSet<int> { 4 }));
        updates.LoadTrackedApprovalsAsync(Arg.Any<IReadOnlyCollection<int>>()).Returns(approvals);
        updates.LoadUpdatedRowsAsync(Arg.Any<IReadOnlyCollection<int>>()).Returns([new(), new()]);
        // The value arrives as text and is set as a DateTime on each tracked approval.
        var request = new ProductApprovalRevisionPortfolioUpdateDto { ApprovalIds = [1, 2], Field = ProductApprovalRevisionPortfolioField.RenewalSentDate, Value = "2026-03-05" };

        var result = await Resolve<UpdateProductApprovalRevisionPortfolioUseCase>().ExecuteAsync(request, default);

        Assert.Equal(2, Assert.IsType<Result<List<ProductApprovalRevisionPortfolioListDto>>.Succeeded>(result).Value.Count);
        Assert.All(approvals.Values, a => Assert.Equal(new DateTime(2026, 3, 5), a.RenewalSentDate));
        await updates.Received(1).SaveChangesAsync();
        // Approval 2 is queued for reindexing with the "RevisionPortfolioBatch" reason.
        await queue.Received(1).EnqueueAsync(new ProductApprovalIndexingWorkItem(2, "RevisionPortfolioBatch"), default);
    }

    [Fact]
    public async Task A_batch_refuses_approvals_outside_the_access_unknown_employees_and_dates_the_store_cannot_hold()
    {
        // Approval 1 now has head-of-research 8 and the set is empty. Employee 9 is known while
        // employee 10 is not.
        updates.LoadFactsAsync(Arg.Any<IReadOnlyCollection<int>>(), Arg.Any<IReadOnlyCollection<int>>(), Arg.Any<RevisionPortfolioAccess>())
            .Returns(new UpdateProductApprovalRevisionPortfolioFacts(
                new Dictionary<int, ProductApprovalRevisionPortfolioApprovalFact> { [1] = Fact(1, headOfResearchId: 8) },
                new Dictionary<int, int?> { [9] = 3 }, new HashSet<int>()));
        var service = Resolve<UpdateProductApprovalRevisionPortfolioUseCase>();

        // A known employee on approval 1 is refused as forbidden. The next two requests target the
        // same approval but fail on their values instead, so the value is checked before access.
        var outside = (Result<List<ProductApprovalRevisionPortfolioListDto>>.Failed)await service.ExecuteAsync(new() { ApprovalIds = [1], Field = ProductApprovalRevisionPortfolioField.RevisionOfficerId, Value = "9" }, default);
        var unknownEmployee = (Result<List<ProductApprovalRevisionPortfolioListDto>>.Failed)await service.ExecuteAsync(new() { ApprovalIds = [1], Field = ProductApprovalRevisionPortfolioField.QualityAssurerId, Value = "10" }, default);
        var oldDate = (Result<List<ProductApprovalRevisionPortfolioListDto>>.Failed)await service.ExecuteAsync(new() { ApprovalIds = [1], Field = ProductApprovalRevisionPortfolioField.RenewalRecvDate, Value = "1753-01-01" }, default);
        // Approval 3 is missing from the facts, which gives NotFoundFailure.
        var missing = (Result<List<ProductApprovalRevisionPortfolioListDto>>.Failed)await service.ExecuteAsync(new() { ApprovalIds = [3], Field = ProductApprovalRevisionPortfolioField.RevisionPortfolioComment, Value = "x" }, default);

        Assert.IsType<ResultFailure.ForbiddenFailure>(outside.Failure);
        Assert.Equal("Fant ikke ansatt med ID 10.", unknownEmployee.Failure.Detail);
        Assert.IsType<ResultFailure.ValidationFailure>(oldDate.Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(missing.Failure);
        // None of the four refused batches is saved.
        await updates.DidNotReceiveWithAnyArgs().SaveChangesAsync();
    }

    [Fact]
    public async Task Approval_control_previews_then_applies_the_same_selection()
    {
        var request = new ApprovalControlBatchRequest { Action = ApprovalControlAction.AssignHeadOfResearch, HeadOfResearchId = 3, Selection = new() { ApprovalIds = [1, 2] } };
        control.IsActiveHeadOfResearchAsync(3).Returns(true);
        // Approval 1 has head 5 with Automatic routing, while approval 2 already has head 3 with
        // HeadOfResearch routing. Assigning head 3 therefore matches 2 approvals and changes only
        // 1.
        control.LoadSelectionFactsAsync(request.Selection).Returns(
        [
            new ApprovalControlApprovalFact(1, 5, RevisionPortfolioRoutingMode.Automatic, null, null, null, null, false, 1, null),
            new ApprovalControlApprovalFact(2, 3, RevisionPortfolioRoutingMode.HeadOfResearch, null, null, null, null, false, 1, null),
        ]);
        var approval = new ProductApproval { HeadOfResearchId = 5 };
        // Only approval 1 is stubbed for tracking; apply must load just the approvals that change.
        control.LoadTrackedApprovalsAsync(Arg.Is<IReadOnlyCollection<int>>(ids => ids.SequenceEqual(new[] { 1 }))).Returns(new Dictionary<int, ProductApproval> { [1] = approval });
        var service = Resolve<ApprovalControlUseCase>();

        var preview = Assert.IsType<Result<ApprovalControlBatchPreviewDto>.Succeeded>(await service.PreviewAsync(request, default)).Value;
        // Apply requires the token that the preview issued for this same request.
        request.PreviewToken = preview.PreviewToken;
        var applied = Assert.IsType<Result<ApprovalControlBatchResultDto>.Succeeded>(await service.ApplyAsync(request, default)).Value;

        Assert.Equal((2, 1, 0), (preview.MatchedCount, preview.ChangedCount, preview.HeadOfResearchAssignmentsRemoved));
        Assert.Equal((2, 1), (applied.MatchedCount, applied.ChangedCount));
        // Assigning a head both sets the ID and switches routing to HeadOfResearch.
        Assert.Equal((3, RevisionPortfolioRoutingMode.HeadOfResearch), (approval.HeadOfResearchId!.Value, approval.RevisionPortfolioRoutingMode));
        await queue.Received(1).EnqueueAsync(new ProductApprovalIndexingWorkItem(1, "ApprovalControl"), default);
    }

    [Fact]
    public async Task Approval_control_refuses_a_drifted_selection_and_an_inactive_head_of_research()
    {
        var exclude = new ApprovalControlBatchRequest { Action = ApprovalControlAction.Exclude, Selection = new() { ApprovalIds = [1] } };
        // Two return values: the preview sees head 5 and the apply sees head 6. The facts changing
        // between preview and apply make apply refuse with a conflict.
        control.LoadSelectionFactsAsync(exclude.Selection).Returns(
            [new ApprovalControlApprovalFact(1, 5, RevisionPortfolioRoutingMode.Automatic, null, null, null, null, false, 1, null)],
            [new ApprovalControlApprovalFact(1, 6, RevisionPortfolioRoutingMode.Automatic, null, null, null, null, false, 1, null)]);
        var service = Resolve<ApprovalControlUseCase>();

        exclude.PreviewToken = ((Result<ApprovalControlBatchPreviewDto>.Succeeded)await service.PreviewAsync(exclude, default)).Value.PreviewToken;
        var drifted = (Result<ApprovalControlBatchResultDto>.Failed)await service.ApplyAsync(exclude, default);
        // Head-of-research 4 was never stubbed as active, so the preview is refused.
        var inactive = (Result<ApprovalControlBatchPreviewDto>.Failed)await service.PreviewAsync(new() { Action = ApprovalControlAction.AssignHeadOfResearch, HeadOfResearchId = 4 }, default);

        Assert.IsType<ResultFailure.ConflictFailure>(drifted.Failure);
        Assert.Equal("Velg en aktiv forskningsleder.", inactive.Failure.Detail);
        // Neither the drifted apply nor the refused preview saves.
        await control.DidNotReceiveWithAnyArgs().SaveChangesAsync();
    }

    [Fact]
    public async Task Approval_control_page_and_summary_come_from_the_query()
    {
        // The page and summary are passed through from the query without change.
        controlQuery.GetPageAsync(Arg.Any<ApprovalControlListPageParams>()).Returns(new ApprovalControlListPageDto { TotalCount = 4 });
        controlQuery.GetSummaryAsync().Returns(new ApprovalControlSummaryDto());
        var service = Resolve<ApprovalControlUseCase>();

        Assert.Equal(4, (await service.GetPageAsync(new ApprovalControlListPageParams(), default)).TotalCount);
        Assert.NotNull(await service.GetSummaryAsync(default));
    }
}
