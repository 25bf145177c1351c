/*
 * Tests the application review workflow service and the services next to it. The workflow steps
 * are forwarding to a head of research and on to project leaders, updating review metadata,
 * archiving, restoring, rejecting and returning. The other services read files, exports and
 * prefills in the reader's scope and create an approval from an application. A Ports helper
 * gathers substitutes added with Add and instances given with With, then resolves each service
 * from them. The constructor signs in employee 7 as SIC-medarbeider, stubs a two-byte summary PDF,
 * returns a workflow state built with 3, and sets the forwarding options and a fixed clock. Tests
 * switch the signed-in employee partway through to check role rules.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Applications;
using CertAdmin.Application.Features.Applications.ApprovalHandoff;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.ProductApprovals.Indexing;
using CertAdmin.Application.Storage;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;

namespace CertAdmin.Application.Tests.Applications;

public class ApplicationReviewTests
{
    /// <summary>
    /// Static, so every test in the class uses the same application id.
    /// </summary>
    private static readonly Guid Id = Guid.NewGuid();
    private readonly Ports ports = new();
    private readonly ICurrentEmployeeResolver resolver;
    private readonly IApplicationReviewWorkflowRepository review;
    private readonly IApplicationForwardingEmailSender mail;
    private readonly IApplicationSummaryPdfGenerator pdf;
    /// <summary>
    /// A mutable options object. Options.Create wraps this same instance, so a test can flip Enable
    /// after the service has been resolved and the service sees the change.
    /// </summary>
    private readonly ApplicationForwardingOptions forwarding = new() { Enable = true, FrontendBaseUrl = "https://certadmin.no/" };

    public ApplicationReviewTests()
    {
        resolver = ports.Add<ICurrentEmployeeResolver>();
        review = ports.Add<IApplicationReviewWorkflowRepository>();
        mail = ports.Add<IApplicationForwardingEmailSender>();
        pdf = ports.Add<IApplicationSummaryPdfGenerator>();
        // Employee 7 with the SIC role is the default user until a test signs in someone else.
        SignedIn(7, "SIC-medarbeider");
        pdf.Generate(Arg.Any<ApplicationSubmissionDetailDto>()).Returns(new ApplicationGeneratedFile([1, 2], "s.pdf", "application/pdf"));
        review.GetStateAsync(Id).Returns(new ApplicationReviewWorkflowState(3));
        // Registers the options wrapper and a fake clock, chained through With.
        ports.With(Options.Create(forwarding)).With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(2026, 12, 10, 8, 0, 0, TimeSpan.Zero)));
    }

    /// <summary>
    /// A later call replaces the earlier stub, so the next service call sees the new employee.
    /// </summary>
    private void SignedIn(int employeeId, params string[] roles) =>
        resolver.ResolveCurrentEmployeeResultAsync().Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(employeeId, roles, null))));

    /// <summary>
    /// A workflow write result with a minimal detail. The status defaults to success, and failure
    /// cases pass Conflict or NotFound.
    /// </summary>
    private static ApplicationWorkflowWriteResult Written(ApplicationWorkflowWriteStatus status = ApplicationWorkflowWriteStatus.Succeeded) =>
        new(status, new ApplicationSubmissionDetailDto { Id = Id, SubmissionNumber = "S-1" });

    [Fact]
    public async Task Forwarding_to_a_head_of_research_mails_the_summary_when_enabled()
    {
        // Only employee 3 is stubbed as an eligible research leader. Id 4 has no stub and must
        // fail.
        review.GetEligibleResearchLeaderAsync(3).Returns(new EligibleApplicationResearchLeader(3, "Forsker", "forsker@sintef.no"));
        // The write is expected with acting employee 7 from the sign-in.
        review.ExecuteForwardToHeadOfResearchAsync(Id, 7, Arg.Any<ApplicationForwardRequestDto>(), Arg.Any<DateTime>()).Returns(Written());
        var service = ports.Resolve<ApplicationReviewWorkflowService>();

        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Succeeded>(await service.ForwardToHeadOfResearchAsync(Id, new() { HeadOfResearchId = 3 }, default));
        // The second forward runs with mail turned off, so only the first may send.
        forwarding.Enable = false;
        await service.ForwardToHeadOfResearchAsync(Id, new() { HeadOfResearchId = 3 }, default);

        // Exactly one mail is expected across both forwards. It goes to the leader's address,
        // links to the base URL followed by applications/ and the id, and attaches the two-byte
        // PDF.
        await mail.Received(1).SendAsync(Arg.Is<ApplicationForwardingMessage>(m =>
            m.RecipientEmail == "forsker@sintef.no" && m.ApplicationUrl == $"https://certadmin.no/applications/{Id}" && m.SummaryPdf.Length == 2));
        // Forwarding is marked succeeded only once across the two forwards.
        await review.Received(1).MarkForwardingSucceededAsync(Id, Arg.Any<DateTime>());
        // A head of research other than the eligible one is refused.
        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Failed>(await service.ForwardToHeadOfResearchAsync(Id, new() { HeadOfResearchId = 4 }, default));
    }

    [Fact]
    public async Task Only_the_assigned_head_of_research_forwards_to_eligible_project_leaders()
    {
        // Only project leader 10 is eligible under head of research 3.
        review.GetEligibleProjectLeadersAsync(3).Returns([new EligibleApplicationProjectLeader(10, "PL")]);
        review.ExecuteForwardToProjectLeadersAsync(Id, 3, Arg.Any<ApplicationForwardToProjectLeadersRequestDto>(), Arg.Any<DateTime>()).Returns(Written());
        var service = ports.Resolve<ApplicationReviewWorkflowService>();

        // Employee 7 is not head of research 3, so this call is expected to be forbidden.
        var asSic = (Result<ApplicationSubmissionDetailDto>.Failed)await service.ForwardToProjectLeadersAsync(Id, new() { ProjectLeaderIds = [10] }, default);
        SignedIn(3, "Forskningsleder");
        // Signed in as 3, the request also names leader 11, who is not eligible, so it fails
        // validation instead.
        var ineligible = (Result<ApplicationSubmissionDetailDto>.Failed)await service.ForwardToProjectLeadersAsync(Id, new() { ProjectLeaderIds = [10, 11] }, default);

        Assert.IsType<ResultFailure.ForbiddenFailure>(asSic.Failure);
        Assert.IsType<ResultFailure.ValidationFailure>(ineligible.Failure);
        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Succeeded>(await service.ForwardToProjectLeadersAsync(Id, new() { ProjectLeaderIds = [10] }, default));
        // A Conflict write status from the repository must come back as a conflict failure.
        review.ExecuteReturnToSicAsync(Id, 3, Arg.Any<ApplicationReturnRequestDto>(), Arg.Any<DateTime>()).Returns(Written(ApplicationWorkflowWriteStatus.Conflict));
        Assert.IsType<ResultFailure.ConflictFailure>(((Result<ApplicationSubmissionDetailDto>.Failed)await service.ReturnToSicAsync(Id, new(), default)).Failure);
    }

    [Fact]
    public async Task Sic_steps_refuse_other_roles_and_metadata_refuses_unknown_product_groups_and_passes_each_once()
    {
        // Only product group 1 exists, so group 2 must be named in the failure message.
        review.FindExistingProductGroupIdsAsync(Arg.Any<IReadOnlyCollection<int>>()).Returns([1]);
        review.ExecuteUpdateReviewMetadataAsync(Id, Arg.Any<ApplicationReviewMetadataPatchDto>()).Returns(Written());
        review.ExecuteArchiveAsync(Id, 7, Arg.Any<ApplicationWorkflowVersionRequestDto>(), Arg.Any<DateTime>()).Returns(Written());
        // Restore returns NotFound to check that it is mapped to a not-found failure.
        review.ExecuteRestoreAsync(Id, 7, Arg.Any<ApplicationWorkflowVersionRequestDto>(), Arg.Any<DateTime>()).Returns(Written(ApplicationWorkflowWriteStatus.NotFound));
        var service = ports.Resolve<ApplicationReviewWorkflowService>();

        Assert.Equal("Fant ikke produktgrupper med ID: 2.", ((Result<ApplicationSubmissionDetailDto>.Failed)await service.UpdateReviewMetadataAsync(Id, new() { ProductGroupIds = [1, 2] }, default)).Failure.Detail);
        // Duplicate ids collapse, so [1, 1] must reach the repository as just [1].
        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Succeeded>(await service.UpdateReviewMetadataAsync(Id, new() { ProductGroupIds = [1, 1] }, default));
        await review.Received(1).ExecuteUpdateReviewMetadataAsync(Id, Arg.Is<ApplicationReviewMetadataPatchDto>(p => p.ProductGroupIds.SequenceEqual(new[] { 1 })));
        Assert.IsType<Result<ApplicationSubmissionDetailDto>.Succeeded>(await service.ArchiveAsync(Id, new(), default));
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result<ApplicationSubmissionDetailDto>.Failed)await service.RestoreAsync(Id, new(), default)).Failure);
        // Rejecting without a reason fails validation for the SIC user.
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<ApplicationSubmissionDetailDto>.Failed)await service.RejectAsync(Id, new(), default)).Failure);
        SignedIn(3, "Forskningsleder");
        // Even with a reason, a head of research is forbidden from rejecting and from returning to
        // a head of research.
        Assert.IsType<ResultFailure.ForbiddenFailure>(((Result<ApplicationSubmissionDetailDto>.Failed)await service.RejectAsync(Id, new() { Reason = "Nei" }, default)).Failure);
        Assert.IsType<ResultFailure.ForbiddenFailure>(((Result<ApplicationSubmissionDetailDto>.Failed)await service.ReturnToHeadOfResearchAsync(Id, new(), default)).Failure);
    }

    [Fact]
    public async Task Files_exports_and_prefills_are_read_in_the_readers_scope()
    {
        var files = ports.Add<IApplicationFileReferenceQuery>();
        var storage = ports.Add<IFileStorageProvider>();
        var query = ports.Add<IApplicationSubmissionQuery>();
        var prefill = ports.Add<IApplicationApprovalPrefillQuery>();
        var attachmentId = Guid.NewGuid();
        // Only this attachment id is stubbed with a storage path, file name and content type.
        files.GetAttachmentAsync(Id, attachmentId, Arg.Any<ApplicationReadAccessScope>()).Returns(new ApplicationFileReference("a/b.pdf", "b.pdf", "application/pdf"));
        files.GetContractPathAsync(Id, Arg.Any<ApplicationReadAccessScope>()).Returns("a/kontrakt.pdf");
        // Each download builds a new one-byte stream, so separate reads never share an already
        // consumed stream.
        storage.DownloadAsync(Arg.Any<string>()).Returns(_ => new MemoryStream([1]));
        query.GetAsync(Id, Arg.Any<ApplicationReadAccessScope>()).Returns(new ApplicationSubmissionDetailDto());
        // The discipline name in the source resolves to discipline id 4 through the stub below.
        var source = new ApplicationPrefillSource { OrgNumber = "987654321", DisciplineName = "Radon" };
        prefill.GetSourceAsync(Id, Arg.Any<ApplicationReadAccessScope>()).Returns(source);
        prefill.ResolveDisciplineIdByNameAsync("Radon").Returns(4);

        // Each line calls ports.Resolve again over the same registered substitutes.
        Assert.Equal("b.pdf", Assert.IsType<Result<ApplicationAttachmentFile>.Succeeded>(await ports.Resolve<ApplicationFileReadService>().GetAttachmentAsync(Id, attachmentId, default)).Value.FileName);
        Assert.Equal("application/pdf", Assert.IsType<Result<ApplicationAttachmentFile>.Succeeded>(await ports.Resolve<ApplicationFileReadService>().GetContractAsync(Id, default)).Value.ContentType);
        // An attachment id with no stub must fail.
        Assert.IsType<Result<ApplicationAttachmentFile>.Failed>(await ports.Resolve<ApplicationFileReadService>().GetAttachmentAsync(Id, Guid.NewGuid(), default));
        Assert.IsType<Result<ApplicationGeneratedFile>.Succeeded>(await ports.Resolve<ApplicationExportService>().ExportSummaryPdfAsync(Id, default));
        // The submission query knows only Id, so exporting any other id is expected to fail.
        Assert.IsType<Result<ApplicationGeneratedFile>.Failed>(await ports.Resolve<ApplicationExportService>().ExportSummaryPdfAsync(Guid.NewGuid(), default));
        Assert.Equal(4, Assert.IsType<Result<ApplicationApprovalPrefillDto>.Succeeded>(await ports.Resolve<ApplicationApprovalPrefillService>().GetPrefillAsync(Id, default)).Value.ApprovalDisciplineId);
        // The company lookup is expected with a null first argument and the organisation number
        // from the source.
        await prefill.Received(1).ResolveCompanyAsync(null, "987654321");
    }

    [Fact]
    public async Task An_approval_is_created_from_an_application_by_sic_only_and_indexed()
    {
        // Several substitutes are only registered so the use case can be built. The assertions use
        // only the gate and the indexing queue.
        var gate = ports.Add<IApplicationApprovalHandoffGate>();
        ports.Add<IProductApprovalRepository>();
        ports.Add<IApprovalNumberAllocator>();
        ports.Add<IProductApprovalDetailsQuery>();
        ports.Add<CertAdmin.Application.Common.Messaging.IApprovalUpdateEventPublisher>();
        ports.Add<CertAdmin.Application.Common.Transactions.IUnitOfWork>();
        var queue = ports.Add<IProductApprovalIndexingQueue>();
        var command = new CreateApprovalFromApplicationCommand(Id, "op-1", new ProductApprovalCreateDto { ApprovalTypeId = ApprovalTypeId.TE, ApprovalStatusId = 1 });
        // The gate returns approval 41 without calling the supplied create callback, so the
        // repository substitutes are never reached.
        gate.ExecuteCreateOrLinkAsync(command, 7, Arg.Any<Func<CancellationToken, Task<Result<int>>>>()).Returns(Result.Success(new ApplicationApprovalHandoffResult(41)));
        var service = ports.Resolve<CreateApprovalFromApplicationUseCase>();

        Assert.Equal(41, Assert.IsType<Result<ApplicationApprovalHandoffResult>.Succeeded>(await service.ExecuteAsync(command)).Value.ProductApprovalId);
        // A successful handoff must queue indexing for approval 41 with the
        // ApplicationApprovalHandoff tag.
        await queue.Received(1).EnqueueAsync(new ProductApprovalIndexingWorkItem(41, "ApplicationApprovalHandoff"), default);
        SignedIn(8, "Administrator");
        // An Administrator does not hold the SIC role and is forbidden.
        Assert.IsType<ResultFailure.ForbiddenFailure>(((Result<ApplicationApprovalHandoffResult>.Failed)await service.ExecuteAsync(command)).Failure);
        // A whitespace operation id fails validation even though the Administrator is still signed
        // in, so this check runs before the role check.
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<ApplicationApprovalHandoffResult>.Failed)await service.ExecuteAsync(command with { OperationId = " " })).Failure);
    }
}
