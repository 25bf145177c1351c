/*
 * Tests the application inbox reads with access scopes and capabilities, the validation of list
 * parameters, and how read scopes and workflow capabilities follow roles and assignment. It also
 * covers stage labels and the status changes, product transfers and unlinking in the submission
 * mutation service. As in the review tests, a Ports helper supplies substitutes and instances. The
 * constructor signs in employee 7 as SIC-medarbeider and sets the forwarding options, a logger
 * substitute and a fixed fake clock. Detail and Written build a minimal TE submission, with an
 * optional assigned head of research, so the capability checks can vary the assignment.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Applications;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;

namespace CertAdmin.Application.Tests.Applications;

public class ApplicationTests
{
    private static readonly Guid Id = Guid.NewGuid();
    private readonly Ports ports = new();
    private readonly ICurrentEmployeeResolver resolver;
    private readonly ApplicationForwardingOptions forwarding = new() { Enable = true, FrontendBaseUrl = "https://certadmin.no/" };

    public ApplicationTests()
    {
        resolver = ports.Add<ICurrentEmployeeResolver>();
        SignedIn(7, "SIC-medarbeider");
        ports.With(Options.Create(forwarding)).With(Substitute.For<ILogger<ApplicationSubmissionMutationService>>())
            .With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(2026, 12, 10, 8, 0, 0, TimeSpan.Zero)));
    }

    private void SignedIn(int employeeId, params string[] roles) =>
        resolver.ResolveCurrentEmployeeResultAsync().Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(employeeId, roles, null))));

    /// <summary>
    /// Passing an id assigns that employee as head of research. Passing nothing leaves the
    /// submission unassigned.
    /// </summary>
    private static ApplicationSubmissionDetailDto Detail(int? headOfResearchId = null) => new()
    {
        Id = Id, SubmissionNumber = "S-1", ApprovalTypeId = ApprovalTypeId.TE,
        Workflow = new() { AssignedHeadOfResearch = headOfResearchId is int h ? new() { EmployeeId = h, Name = "Forsker" } : null }
    };

    private static ApplicationWorkflowWriteResult Written(int? headOfResearchId = null) => new(ApplicationWorkflowWriteStatus.Succeeded, Detail(headOfResearchId));

    [Fact]
    public async Task The_inbox_is_read_in_the_readers_scope_with_capabilities()
    {
        var query = ports.Add<IApplicationSubmissionQuery>();
        // The stub matches only a scope that reads all applications, so the SIC user's scope must
        // read everything.
        query.ListAsync(Arg.Any<ApplicationSubmissionListParams>(), Arg.Is<ApplicationReadAccessScope>(s => s.ReadsAllApplications)).Returns(new ApplicationSubmissionListResultDto { Total = 3 });
        query.GetAsync(Id, Arg.Any<ApplicationReadAccessScope>()).Returns(Detail());
        var service = ports.Resolve<ApplicationSubmissionReadService>();

        Assert.Equal(3, Assert.IsType<Result<ApplicationSubmissionListResultDto>.Succeeded>(await service.ListAsync(new())).Value.Total);
        var detail = Assert.IsType<Result<ApplicationSubmissionDetailDto>.Succeeded>(await service.GetAsync(Id)).Value;
        // On an unassigned submission the SIC user may forward to a head of research and create an
        // approval, but may not forward to project leaders or restore.
        Assert.True(detail.Workflow.Capabilities is { CanForwardToHeadOfResearch: true, CanCreateApproval: true, CanForwardToProjectLeaders: false, CanRestore: false });
        // An id the query does not know is expected to fail.
        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Failed>(await service.GetAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task The_inbox_list_refuses_bad_paging_search_dates_and_enum_values()
    {
        var query = ports.Add<IApplicationSubmissionQuery>();
        // Every field is invalid at once: negative skip, take of 201, a 201-character search, a
        // from date after the to date, and undefined enum values.
        var bad = new ApplicationSubmissionListParams
        {
            Skip = -1, Take = 201, Search = new string('s', 201), FromDate = new DateTime(2026, 2, 1), ToDate = new DateTime(2026, 1, 1),
            Status = (ApplicationStatus)99, Kind = (ApplicationKind)99, Stage = (ApplicationProcessingStage)99, ApprovalTypeId = (ApprovalTypeId)99
        };

        var failure = (ResultFailure.ValidationFailure)((Result<ApplicationSubmissionListResultDto>.Failed)await ports.Resolve<ApplicationSubmissionReadService>().ListAsync(bad)).Failure;

        // All eight errors are collected rather than stopping at the first one, and Order sorts
        // the keys before comparing. The date conflict is reported under FromDate only.
        Assert.Equal(["ApprovalTypeId", "FromDate", "Kind", "Search", "Skip", "Stage", "Status", "Take"], failure.Errors.Keys.Order());
        // Invalid parameters must never reach the query.
        Assert.Empty(query.ReceivedCalls());
    }

    [Fact]
    public void Scopes_follow_the_roles_and_capabilities_the_assignment_and_the_acting_services_roles()
    {
        var headOfResearch = ApplicationReadAccessScope.For(new CurrentEmployeeContext(3, ["Forskningsleder"], null));
        var projectLeader = ApplicationReadAccessScope.For(new CurrentEmployeeContext(4, ["Prosjektleder"], 3));

        // A Forskningsleder does not read all applications and is limited to those assigned to
        // them as head of research.
        Assert.Equal((false, ApplicationProductReadScope.AssignedHeadOfResearch), (headOfResearch.ReadsAllApplications, headOfResearch.ProductScope));
        Assert.Equal(ApplicationProductReadScope.AssignedProjectLeader, projectLeader.ProductScope);
        // A null employee maps to the shared None instance, checked by reference.
        Assert.Same(ApplicationReadAccessScope.None, ApplicationReadAccessScope.For(null));
        // Employee 3 on a submission assigned to 3 may forward to project leaders and return to
        // SIC, but may not edit metadata or create approvals.
        var assigned = ApplicationWorkflowProjection.ApplyCapabilities(Detail(headOfResearchId: 3), headOfResearch).Workflow.Capabilities;
        Assert.True(assigned is { CanForwardToProjectLeaders: true, CanReturnToSic: true, CanEditReviewMetadata: false, CanCreateApproval: false });
        // Once the submission is assigned to employee 5, returning to SIC is refused.
        Assert.False(ApplicationWorkflowProjection.ApplyCapabilities(Detail(headOfResearchId: 5), headOfResearch).Workflow.Capabilities.CanReturnToSic);
        var administrator = ApplicationReadAccessScope.For(new CurrentEmployeeContext(1, ["Administrator"], null));
        // An Administrator may link an approval but may not forward, reject, archive or create
        // one.
        Assert.True(ApplicationWorkflowProjection.ApplyCapabilities(Detail(), administrator).Workflow.Capabilities is
            { CanForwardToHeadOfResearch: false, CanReject: false, CanArchive: false, CanCreateApproval: false, CanLinkApproval: true });
    }

    [Fact]
    public void Every_stage_the_stage_policy_derives_has_a_label()
    {
        // The last input is a draft with a non-null third argument, and it must get the final
        // label, so that argument outranks the Draft status.
        Assert.Equal(["Utkast", "Innsendt", "Utstedt", "Vedtak", "Kansellert", "Arkivert"], new[]
        {
            ApplicationProcessingStagePolicy.Derive(ApplicationStatus.Draft, null, null),
            ApplicationProcessingStagePolicy.Derive(ApplicationStatus.Submitted, null, null),
            ApplicationProcessingStagePolicy.Derive(ApplicationStatus.Complete, 1, null),
            ApplicationProcessingStagePolicy.Derive(ApplicationStatus.Complete, 2, null),
            ApplicationProcessingStagePolicy.Derive(ApplicationStatus.Cancelled, null, null),
            ApplicationProcessingStagePolicy.Derive(ApplicationStatus.Draft, null, DateTime.UtcNow)
        }.Select(ApplicationLabels.Stage));
    }

    [Fact]
    public async Task A_status_change_follows_the_allowed_transitions()
    {
        var facts = ports.Add<IApplicationSubmissionMutationFacts>();
        var repository = ports.Add<IApplicationSubmissionRepository>();
        facts.GetStateAsync(Id).Returns(new ApplicationSubmissionMutationState(ApplicationStatus.New, ApprovalTypeId.CreateSite, null, false, false, null, false));
        // The move to InProgress must also set UpdateProcessedApproval.
        repository.ApplyStatusPatchAsync(Id, Arg.Is<ApplicationStatusMutation>(m => m.Status == ApplicationStatus.InProgress && m.UpdateProcessedApproval)).Returns(Detail());
        var service = ports.Resolve<ApplicationSubmissionMutationService>();

        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Succeeded>(await service.PatchStatusAsync(Id, new() { Status = ApplicationStatus.InProgress }));
        // Moving to Rejected needs a rejection reason.
        var noReason = (Result<ApplicationSubmissionDetailDto>.Failed)await service.PatchStatusAsync(Id, new() { Status = ApplicationStatus.Rejected });
        Assert.Equal("RejectionReason is required when rejecting.", noReason.Failure.Detail);
        // Going from Approved back to New is not an allowed transition.
        facts.GetStateAsync(Id).Returns(new ApplicationSubmissionMutationState(ApplicationStatus.Approved, ApprovalTypeId.CreateSite, null, false, false, null, false));
        Assert.StartsWith("Invalid status transition", ((Result<ApplicationSubmissionDetailDto>.Failed)await service.PatchStatusAsync(Id, new() { Status = ApplicationStatus.New })).Failure.Detail);
        // With the fifth state value true, the same valid move becomes a conflict.
        facts.GetStateAsync(Id).Returns(new ApplicationSubmissionMutationState(ApplicationStatus.New, ApprovalTypeId.CreateSite, null, false, true, null, false));
        Assert.IsType<ResultFailure.ConflictFailure>(((Result<ApplicationSubmissionDetailDto>.Failed)await service.PatchStatusAsync(Id, new() { Status = ApplicationStatus.InProgress })).Failure);
    }

    [Fact]
    public async Task A_product_transfer_needs_the_workflow_version_the_sic_stage_and_the_sic_role()
    {
        var facts = ports.Add<IApplicationSubmissionMutationFacts>();
        var repository = ports.Add<IApplicationSubmissionRepository>();
        facts.GetStateAsync(Id).Returns(new ApplicationSubmissionMutationState(ApplicationStatus.New, ApprovalTypeId.TE, null, false, false, null, false));
        facts.ApprovalExistsAsync(41).Returns(true);
        repository.ApplyProductTransferAsync(Id, 7, Arg.Any<ApplicationStatusMutation>(), Arg.Any<DateTime>()).Returns(Written());
        var service = ports.Resolve<ApplicationSubmissionMutationService>();
        // A transfer request that carries expected workflow version 2.
        var transfer = new ApplicationStatusPatchDto { Status = ApplicationStatus.Approved, ProcessedApprovalId = 41, ExpectedWorkflowVersion = 2 };

        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Succeeded>(await service.PatchStatusAsync(Id, transfer));
        // Without ExpectedWorkflowVersion the same transfer fails.
        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Failed>(await service.PatchStatusAsync(Id, new() { Status = ApplicationStatus.Approved, ProcessedApprovalId = 41 }));
        SignedIn(8, "Prosjektleder");
        // A Prosjektleder is forbidden from transferring.
        Assert.IsType<ResultFailure.ForbiddenFailure>(((Result<ApplicationSubmissionDetailDto>.Failed)await service.PatchStatusAsync(Id, transfer)).Failure);
        // With the sixth state value set to 3, the stage message comes back even though a
        // Prosjektleder is signed in, so the stage check runs before the role check.
        facts.GetStateAsync(Id).Returns(new ApplicationSubmissionMutationState(ApplicationStatus.New, ApprovalTypeId.TE, null, false, false, 3, false));
        Assert.StartsWith("Product approvals can be created or linked only", ((Result<ApplicationSubmissionDetailDto>.Failed)await service.PatchStatusAsync(Id, transfer)).Failure.Detail);
    }

    [Fact]
    public async Task Unlinking_reverts_a_non_product_approval_and_needs_a_version_for_a_product()
    {
        var facts = ports.Add<IApplicationSubmissionMutationFacts>();
        var repository = ports.Add<IApplicationSubmissionRepository>();
        facts.GetStateAsync(Id).Returns(new ApplicationSubmissionMutationState(ApplicationStatus.Approved, ApprovalTypeId.CreateSite, null, false, false, null, false));
        // An Approved CreateSite application is expected to revert to InProgress when it is
        // unlinked.
        repository.UnlinkProcessedApprovalAsync(Id, ApplicationStatus.InProgress).Returns(Detail());
        var service = ports.Resolve<ApplicationSubmissionMutationService>();

        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Succeeded>(await service.UnlinkProcessedApprovalAsync(Id, default(CancellationToken)));
        facts.GetStateAsync(Id).Returns(new ApplicationSubmissionMutationState(ApplicationStatus.Approved, ApprovalTypeId.TE, null, false, false, null, false));
        // For a TE application, unlinking without a workflow version is expected to fail.
        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Failed>(await service.UnlinkProcessedApprovalAsync(Id, default(CancellationToken)));
    }
}
