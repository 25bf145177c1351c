/*
 * Checks the workflow read and command services, the ApplicationInternalWorkflow domain object and
 * the actionability decision for an application moving from intake through assessment and
 * recommendation to a linked approval case. The ExecuteLockedAsync stub runs each command's
 * callback directly against the shared submission and workflow fields, so tests read domain state
 * right after a command. Detail rebuilds the query's DTO from that live workflow on each call.
 * SignedIn swaps the current employee between commands, and the reference stubs decide which ids,
 * companies and approvals count as valid.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Applications;
using CertAdmin.Application.Features.Applications.Processing;
using CertAdmin.Application.Features.Applications.Workflow;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;

namespace CertAdmin.Application.Tests.Applications;

public class ApplicationWorkflowTests
{
    /// <summary>
    /// Only 2 is listed as a research leader, and only 3 and 4 are eligible project leaders under
    /// 2, so ids such as 9 fail validation.
    /// </summary>
    private const int Sic = 1, HeadOfResearch = 2, ProjectLeader = 3, OtherLeader = 4;
    private static readonly Guid Id = Guid.NewGuid();
    private static readonly DateTime Now = new(2026, 12, 10, 8, 0, 0, DateTimeKind.Utc);
    private readonly Ports ports = new();
    private readonly ICurrentEmployeeResolver resolver;
    private readonly IApplicationWorkflowQuery query;
    private readonly IApplicationWorkflowReferenceQuery references;
    private readonly IApplicationWorkflowRepository repository;
    private readonly IApplicationWorkflowEmailSender mail;
    private readonly IApplicantAccountRepository accounts;
    /// <summary>
    /// A single mutable instance is wrapped by Options.Create, so flipping EnableNewWorkflow inside
    /// a test changes what the service sees.
    /// </summary>
    private readonly ApplicationInternalWorkflowOptions options = new() { EnableNewWorkflow = true };
    private readonly ApplicationSubmission submission = new() { Id = Id };
    private readonly ApplicationInternalWorkflow workflow = new();

    public ApplicationWorkflowTests()
    {
        resolver = ports.Add<ICurrentEmployeeResolver>();
        SignedIn(Sic, "SIC-medarbeider");
        query = ports.Add<IApplicationWorkflowQuery>();
        // The lambda runs on every call, so the returned detail reflects the workflow after the
        // latest command.
        query.GetDetailAsync(Id, Arg.Any<ApplicationReadAccessScope>()).Returns(_ => Detail());
        references = ports.Add<IApplicationWorkflowReferenceQuery>();
        references.ResearchLeadersAsync(default).ReturnsForAnyArgs([new EligibleApplicationResearchLeader(HeadOfResearch, "Forsker", null)]);
        // Only company 10 exists, so intake with company 11 fails.
        references.CompanyExistsAsync(10, Arg.Any<CancellationToken>()).Returns(true);
        references.IsActiveSicAsync(Sic, Arg.Any<CancellationToken>()).Returns(true);
        // Approval 70 belongs to company 10, which matches the intake. Approval 71 belongs to
        // company 11, and 72 is not stubbed, so it comes back null.
        references.GetApprovalAsync(70, Arg.Any<CancellationToken>()).Returns(new ApplicationApprovalReference(70, ApprovalTypeId.TE, 10));
        references.GetApprovalAsync(71, Arg.Any<CancellationToken>()).Returns(new ApplicationApprovalReference(71, ApprovalTypeId.TE, 11));
        ports.Add<IApplicationReviewWorkflowRepository>().GetEligibleProjectLeadersAsync(HeadOfResearch, Arg.Any<CancellationToken>())
            .Returns([new EligibleApplicationProjectLeader(ProjectLeader, "Leder"), new EligibleApplicationProjectLeader(OtherLeader, "Leder 2")]);
        repository = ports.Add<IApplicationWorkflowRepository>();
        // Runs the command callback immediately with the shared submission and workflow, with no
        // real locking.
        repository.ExecuteLockedAsync(Id, Arg.Any<Func<ApplicationSubmission, ApplicationInternalWorkflow, CancellationToken, Task<(int, bool, IReadOnlyCollection<int>)>>>(), Arg.Any<CancellationToken>())
            .Returns(call => call.Arg<Func<ApplicationSubmission, ApplicationInternalWorkflow, CancellationToken, Task<(int, bool, IReadOnlyCollection<int>)>>>()(submission, workflow, default));
        // Each recipient is named Ansatt plus the id and mailed at the id's address, except
        // OtherLeader, whose address is null.
        ports.Add<IApplicationWorkflowTaskRecipientQuery>().GetRecipientsAsync(Id, Arg.Any<IReadOnlyCollection<int>>())
            .Returns(call => call.Arg<IReadOnlyCollection<int>>().Select(id => new ApplicationWorkflowTaskRecipient(id, $"Ansatt {id}", id == OtherLeader ? null : $"{id}@sintef.no")).ToList());
        mail = ports.Add<IApplicationWorkflowEmailSender>();
        accounts = ports.Add<IApplicantAccountRepository>();
        ports.With(Options.Create(options)).With(Substitute.For<ILogger<ApplicationWorkflowTaskNotificationService>>())
            .With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(Now)));
    }

    /// <summary>
    /// Both resolver methods are stubbed so that either lookup path sees the same employee. Calling
    /// this again replaces the earlier setup.
    /// </summary>
    private void SignedIn(int employeeId, params string[] roles)
    {
        var employee = new CurrentEmployeeContext(employeeId, roles, null);
        resolver.ResolveCurrentEmployeeAsync().Returns(employee);
        resolver.ResolveCurrentEmployeeResultAsync().Returns(Result.Success(new CurrentEmployeeResolution(employee)));
    }

    /// <summary>
    /// Projects only stage, version, assessments, recommendation, follow-ups, archive time and
    /// assigned leader from the live workflow. The remaining lists are empty and the status is
    /// fixed at Submitted.
    /// </summary>
    private ApplicationWorkflowDetailDto Detail() => new(
        Id, workflow.Stage, workflow.WorkflowVersion, null, [],
        [.. workflow.Assessments.Select(a => new ApplicationAssessmentDto(a.Id, a.ProjectLeaderId, a.State))],
        workflow.Recommendation is { } r ? new ApplicationRecommendationDto(r.Version, r.Outcome, r.IsValid) : null,
        [], [], null,
        [.. workflow.FollowUps.Select(f => new ApplicationWorkflowFollowUpDto(f.Id, f.CoordinatorEmployeeId, f.TargetReviewerEmployeeId, f.State))],
        [], [], [], true, null, ApplicationStatus.Submitted, workflow.ArchivedAt, workflow.AssignedHeadOfResearchId);

    /// <summary>
    /// Uses the current WorkflowVersion, so the command passes the version check. A fresh operation
    /// id is used unless one is passed in to test replay.
    /// </summary>
    private ApplicationWorkflowCommandMetadata Metadata(Guid? operationId = null) => new(workflow.WorkflowVersion, operationId ?? Guid.NewGuid());

    /// <summary>
    /// Assessment commands carry the assessment's own version as well as the workflow version.
    /// </summary>
    private ApplicationAssessmentCommandMetadata Metadata(ApplicationAssessment assessment) => new(workflow.WorkflowVersion, assessment.Version, Guid.NewGuid());

    /// <summary>
    /// With its defaults, this is a valid intake: leader 2 and company 10, both of which the
    /// references back.
    /// </summary>
    private CompleteApplicationIntakeCommand Intake(int headOfResearchId = HeadOfResearch, int? companyId = 10) =>
        new(Metadata(), headOfResearchId, companyId, "Firma AS", "999888777", "Klasse", "Produkt", [1], null, ApprovalTypeId.TE);

    private IApplicationWorkflowCommandService Service() => ports.Resolve<IApplicationWorkflowCommandService>();

    private static T Value<T>(Result<T> result) => Assert.IsType<Result<T>.Succeeded>(result).Value;

    private static ResultFailure Failure<T>(Result<T> result) => Assert.IsType<Result<T>.Failed>(result).Failure;

    /// <summary>Intake by SIC and one submitted assessment: the application is ready for the recommendation.</summary>
    private ApplicationAssessment Assessed()
    {
        // Calls the domain directly, bypassing the service's capability and reference checks.
        workflow.CompleteIntake(HeadOfResearch, new ApplicationReviewedData(10, null, null, null, null, [], ApprovalTypeId.TE), null);
        var assessment = workflow.AssignAssessments([(ProjectLeader, null, null, true, null)])[0];
        workflow.SubmitAssessment(assessment, ProjectLeader, ApplicationAssessmentOutcome.Supports, "Ok", null, [], Now);
        return assessment;
    }

    [Fact]
    public async Task The_workbench_is_read_with_the_readers_capabilities_and_leaders()
    {
        var service = ports.Resolve<ApplicationWorkflowReadService>();

        var detail = Value(await service.GetAsync(Id, default));
        // A SIC employee at the intake stage may complete intake, create a follow-up, reject or
        // archive. The allowed capabilities are compared in enum order.
        Assert.Equal([ApplicationWorkflowCapability.CompleteIntake, ApplicationWorkflowCapability.CreateFollowUp, ApplicationWorkflowCapability.Reject, ApplicationWorkflowCapability.Archive],
            detail.Capabilities.Where(c => c.Allowed).Select(c => c.Capability).Order());
        Assert.Single(Value(await service.ResearchLeadersAsync(default)));
        await service.QueueAsync(new ApplicationWorkflowQueueQuery(), default);
        // Only the first of the three role flags is set for the SIC employee, and writes are
        // enabled.
        await query.Received().GetQueueAsync(Arg.Any<ApplicationWorkflowQueueQuery>(), new ApplicationWorkflowQueueActor(Sic, true, false, false, true));

        SignedIn(HeadOfResearch, "Forskningsleder");
        // Listing research leaders is refused for a research leader.
        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.ResearchLeadersAsync(default)));
    }

    [Fact]
    public async Task An_application_runs_from_intake_through_assessment_and_recommendation_to_a_linked_approval_case()
    {
        var service = Service();
        Value(await service.CompleteIntakeAsync(Id, Intake()));

        SignedIn(HeadOfResearch, "Forskningsleder");
        Value(await service.AssignAssessmentsAsync(Id, new(Metadata(), [new(ProjectLeader, "Fag", "Spørsmål", true, Now.AddDays(14))], null)));
        var assessment = workflow.Assessments.Single();

        SignedIn(ProjectLeader, "Prosjektleder");
        Value(await service.SaveAssessmentDraftAsync(Id, assessment.Id, new(Metadata(assessment), "Utkast", null, [])));
        Value(await service.SubmitAssessmentAsync(Id, assessment.Id, new(Metadata(assessment), ApplicationAssessmentOutcome.Supports, "Godt", null, [])));

        SignedIn(HeadOfResearch, "Forskningsleder");
        // The single submitted assessment is included and nothing is excluded, with the current
        // evidence version.
        Value(await service.SubmitRecommendationAsync(Id, new(Metadata(), ApplicationResearchRecommendationOutcome.ApproveOpinion, "Anbefales", null,
            [assessment.SubmissionId!.Value], new Dictionary<Guid, string>(), workflow.EvidenceVersion, false)));

        SignedIn(Sic, "SIC-medarbeider");
        var result = Value(await service.LinkApprovalCaseAsync(Id, new(Metadata(), 70, 1, false)));

        // Six successful commands precede this check (intake, assign, draft, submit, recommend,
        // link), and the version reads 6.
        Assert.Equal((ApplicationInternalWorkflowStage.Completed, 70, 6, false), (workflow.Stage, workflow.LinkedApprovalId, result.WorkflowVersion, result.Replayed));
        Assert.Contains(result.Detail.Capabilities, c => c is { Capability: ApplicationWorkflowCapability.Unlink, Allowed: true });
        // Linking the approval case links the applicant account to company 10, the company from
        // the intake.
        await accounts.Received().LinkProductApplicantAsync(submission, 10);
        // Task mails reached employees 2 and 3, using the names and addresses from the recipient
        // stub.
        await mail.Received().SendAsync(new ApplicationWorkflowEmailMessage(Id, "Ansatt 2", "2@sintef.no"));
        await mail.Received().SendAsync(new ApplicationWorkflowEmailMessage(Id, "Ansatt 3", "3@sintef.no"));
    }

    [Fact]
    public async Task A_follow_up_goes_to_the_applicant_and_back_until_the_reviewer_finds_the_receipt_sufficient()
    {
        var service = Service();
        // Sic is passed as the reviewer, and the signed-in SIC employee creates the follow-up.
        Value(await service.CreateFollowUpAsync(Id, new(Metadata(), "Mangler dokumentasjon", Sic, [], Now.AddDays(7))));
        var followUp = workflow.FollowUps.Single();

        // Each step passes the follow-up's current version, so no step is refused as stale.
        Value(await service.RecordFollowUpContactAsync(Id, followUp.Id, new(Metadata(), followUp.Version, "Telefon", Now.AddHours(-1), "Ref", Now.AddDays(3))));
        Value(await service.RecordFollowUpReceiptAsync(Id, followUp.Id, new(Metadata(), followUp.Version, "E-post", Now, "Ref 2", "Mottatt", [])));
        // An insufficient review with a new date sends the follow-up back to the applicant.
        Value(await service.ReviewFollowUpAsync(Id, followUp.Id, new(Metadata(), followUp.Version, false, "Ufullstendig", Now.AddDays(5))));
        Assert.Equal(ApplicationFollowUpState.AwaitingApplicant, followUp.State);
        Value(await service.RecordFollowUpReceiptAsync(Id, followUp.Id, new(Metadata(), followUp.Version, "E-post", Now, "Ref 3", null, [])));
        Value(await service.ReviewFollowUpAsync(Id, followUp.Id, new(Metadata(), followUp.Version, true, "Komplett", null)));

        // The follow-up had two recorded receipts, and the evidence version reads 2.
        Assert.Equal((ApplicationFollowUpState.Closed, 2), (followUp.State, workflow.EvidenceVersion));
        // A closed follow-up no longer offers cancel, so the service refuses it as forbidden
        // rather than throwing.
        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.CancelFollowUpAsync(Id, followUp.Id, new(Metadata(), followUp.Version, null))));
    }

    [Fact]
    public async Task Follow_up_commands_need_the_follow_ups_coordinator_and_a_future_contact_adds_no_follow_up()
    {
        var service = Service();
        // This follow-up is coordinated by employee 11, not by the signed-in SIC employee.
        var others = workflow.CreateFollowUp(11, "Spørsmål", Sic, [], null);
        workflow.CreateFollowUp(Sic, "Eget", Sic, [], null);

        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.RecordFollowUpContactAsync(Id, others.Id, new(Metadata(), 0, "Telefon", Now, "Ref", Now))));
        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.RecordFollowUpReceiptAsync(Id, others.Id, new(Metadata(), 0, "E-post", Now, "Ref", null, []))));
        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.CancelFollowUpAsync(Id, others.Id, new(Metadata(), 0, null))));
        // A contact time in the future makes creation fail validation.
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.CreateFollowUpAsync(Id, new(Metadata(), "Ny", Sic, [], null, "Telefon", Now.AddDays(1)))));
        // None of the refused commands changed the other follow-up or added one.
        Assert.Equal((0, 2), (others.Version, workflow.FollowUps.Count));
    }

    [Fact]
    public async Task Assessment_commands_keep_reasons_trimmed_texts_and_the_review_date_and_return_for_review_mails_the_reopened_leaders()
    {
        var service = Service();
        workflow.CompleteIntake(HeadOfResearch, new ApplicationReviewedData(10, null, null, null, null, [], ApprovalTypeId.TE), null);
        SignedIn(HeadOfResearch, "Forskningsleder");
        // The command's reason is kept as the workflow's LastReason.
        Value(await service.AssignAssessmentsAsync(Id, new(Metadata(), [new(ProjectLeader, null, null, true, null)], "Fordeling")));
        var assessment = workflow.Assessments.Single();
        Assert.Equal("Fordeling", workflow.LastReason);
        Value(await service.SetAssessmentDueDateAsync(Id, assessment.Id, new(Metadata(assessment), Now.AddDays(9), "Ferie")));
        Assert.Equal("Ferie", workflow.LastReason);

        SignedIn(ProjectLeader, "Prosjektleder");
        // The leading and trailing spaces are trimmed before the rationale is stored.
        Value(await service.SubmitAssessmentAsync(Id, assessment.Id, new(Metadata(assessment), ApplicationAssessmentOutcome.Supports, " Tåler 60 min ", null, [])));
        SignedIn(HeadOfResearch, "Forskningsleder");
        // The date given with the clarification request becomes NextReviewDate, and resolving with
        // false keeps it.
        Value(await service.RequestAssessmentClarificationAsync(Id, assessment.Id, new(Metadata(assessment), "Hvorfor?", Now.AddDays(5))));
        Value(await service.ResolveAssessmentClarificationAsync(Id, assessment.Id, new(Metadata(assessment), "Derfor", false)));
        Assert.Equal(("Tåler 60 min", Now.AddDays(5)), (assessment.Rationale, assessment.NextReviewDate));
        Value(await service.ReopenAssessmentAsync(Id, assessment.Id, new(Metadata(assessment), "Mer dokumentasjon", null)));
        Assert.Equal("Mer dokumentasjon", workflow.LastReason);

        // The assessment is resubmitted directly on the domain, so the recommendation has
        // something to include.
        workflow.SubmitAssessment(assessment, ProjectLeader, ApplicationAssessmentOutcome.Supports, "Ok", null, [], Now);
        Value(await service.SubmitRecommendationAsync(Id, new(Metadata(), ApplicationResearchRecommendationOutcome.ApproveOpinion, " Anbefales ", null,
            [assessment.SubmissionId!.Value], new Dictionary<Guid, string>(), workflow.EvidenceVersion, false)));
        Assert.Equal("Anbefales", workflow.Recommendation!.Summary);
        SignedIn(Sic, "SIC-medarbeider");
        // Earlier task mails are cleared, so only the mails from ReturnForReview are counted.
        mail.ClearReceivedCalls();
        Value(await service.ReturnForReviewAsync(Id, new(Metadata(), "Se igjen", [assessment.Id])));
        // Only leader 3, whose assessment was reopened, is mailed.
        await mail.Received(1).SendAsync(new ApplicationWorkflowEmailMessage(Id, "Ansatt 3", "3@sintef.no"));
    }

    [Fact]
    public async Task Commands_are_refused_while_writes_are_off_without_the_capability_or_on_a_stale_version_and_replayed_by_operation_id()
    {
        var service = Service();
        options.EnableNewWorkflow = false;
        // With writes off, the command is refused before the repository is touched.
        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.CompleteIntakeAsync(Id, Intake())));
        Assert.Empty(repository.ReceivedCalls());
        options.EnableNewWorkflow = true;

        SignedIn(ProjectLeader, "Prosjektleder");
        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.CompleteIntakeAsync(Id, Intake())));
        SignedIn(Sic, "SIC-medarbeider");
        // Version 3 does not match the workflow's version 0, so the command is a conflict.
        Assert.IsType<ResultFailure.ConflictFailure>(Failure(await service.RejectAsync(Id, new(new(3, Guid.NewGuid()), "Feil"))));

        var operation = Guid.NewGuid();
        var first = Value(await service.RejectAsync(Id, new(Metadata(operation), "Ikke relevant")));
        // This carries the old version 0, but the operation id is reused. The stored result is
        // replayed instead of a conflict, and the version stays 1.
        var again = Value(await service.RejectAsync(Id, new(new(0, operation), "Ikke relevant")));
        Assert.Equal((first.ResultIdentity, first.WorkflowVersion, false, true), (again.ResultIdentity, again.WorkflowVersion, first.Replayed, again.Replayed));
        Assert.Equal(1, workflow.WorkflowVersion);
        // A fresh operation on the rejected application is forbidden, because Reject is no longer
        // offered.
        Assert.IsType<ResultFailure.ForbiddenFailure>(Failure(await service.RejectAsync(Id, new(Metadata(), "Igjen"))));
    }

    [Fact]
    public async Task Targets_and_inputs_that_the_references_do_not_back_are_refused()
    {
        var service = Service();
        // Employee 9 is not among the research leaders.
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.CompleteIntakeAsync(Id, Intake(headOfResearchId: 9))));
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.CompleteIntakeAsync(Id, Intake(companyId: 11))));
        // HeadOfResearch is not an active SIC employee, so it cannot be the follow-up reviewer.
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.CreateFollowUpAsync(Id, new(Metadata(), "Spørsmål", HeadOfResearch, [], null))));
        // A reason made only of whitespace is refused.
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.ArchiveAsync(Id, new(Metadata(), " "))));
        // None of the refused commands moved the workflow out of intake.
        Assert.Equal(ApplicationInternalWorkflowStage.Intake, workflow.Stage);

        Value(await service.CompleteIntakeAsync(Id, Intake()));
        SignedIn(HeadOfResearch, "Forskningsleder");
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.AssignAssessmentsAsync(Id, new(Metadata(), [new(9, null, null, true, null)], null))));
        var assessment = workflow.AssignAssessments([(ProjectLeader, null, null, true, null)])[0];
        // Employee 9 is not an eligible project leader for head of research 2.
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.ReassignAssessmentAsync(Id, assessment.Id, new(Metadata(assessment), 9, "Bytte", null))));
        Value(await service.ReassignAssessmentAsync(Id, assessment.Id, new(Metadata(assessment), OtherLeader, "Bytte", null)));
        // Reassignment bumps AssignmentRevision from 0 to 1 and keeps the reason.
        Assert.Equal((OtherLeader, 1, "Bytte"), (assessment.ProjectLeaderId, assessment.AssignmentRevision, workflow.LastReason));
        // Leader 4 has no address in the recipient stub, so no mail is sent to them.
        await mail.DidNotReceive().SendAsync(Arg.Is<ApplicationWorkflowEmailMessage>(m => m.RecipientName == "Ansatt 4"));

        workflow.SubmitAssessment(assessment, OtherLeader, ApplicationAssessmentOutcome.Supports, "Ok", null, [], Now);
        workflow.SubmitRecommendation(ApplicationResearchRecommendationOutcome.ApproveOpinion, "Ja", null, [assessment.SubmissionId!.Value], new Dictionary<Guid, string>(), 1, false, Now);
        SignedIn(Sic, "SIC-medarbeider");
        // Approval 71 belongs to company 11, not the intake's company 10. Approval 72 is unknown.
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.LinkApprovalCaseAsync(Id, new(Metadata(), 71, 1, false))));
        Assert.IsType<ResultFailure.ValidationFailure>(Failure(await service.LinkApprovalCaseAsync(Id, new(Metadata(), 72, 1, false))));
        // Changing the value after the approval id from 1 to 2 gives a conflict rather than a
        // validation failure.
        Assert.IsType<ResultFailure.ConflictFailure>(Failure(await service.LinkApprovalCaseAsync(Id, new(Metadata(), 70, 2, false))));
    }

    [Fact]
    public void The_domain_refuses_assessment_transitions_out_of_turn()
    {
        var assessment = Assessed();
        var open = workflow.AssignAssessments([(OtherLeader, null, null, true, null)])[0];

        // An assessment version one below the current one is refused as stale.
        Assert.Throws<ApplicationWorkflowException>(() => workflow.Assessment(assessment.Id, assessment.Version - 1));
        // The open assessment belongs to OtherLeader, so ProjectLeader cannot save a draft on it.
        Assert.Throws<ApplicationWorkflowException>(() => open.SaveDraft(ProjectLeader, "Ikke min", null, []));
        Assert.Throws<ApplicationWorkflowException>(() => open.Reopen(null));
        Assert.Throws<ApplicationWorkflowException>(() => open.ResolveClarification("Svar", true));
        // A submitted assessment cannot be cancelled.
        Assert.Throws<ApplicationWorkflowException>(() => assessment.Cancel("For sent"));
        // Reassigning to the leader who already holds the assessment is refused.
        Assert.Throws<ApplicationWorkflowException>(() => open.Reassign(OtherLeader, null));

        assessment.RequestClarification("Hvorfor?");
        // Resolving with resumeAssessment set to true puts the assessment back to Open.
        assessment.ResolveClarification("Derfor", resumeAssessment: true);
        Assert.Equal(ApplicationAssessmentState.Open, assessment.State);
        open.Cancel("Unødvendig");
        // A cancelled assessment no longer accepts a due date.
        Assert.Throws<ApplicationWorkflowException>(() => open.SetDueDate(Now));
    }

    [Fact]
    public void A_recommendation_needs_every_assessment_included_or_excluded_the_latest_evidence_and_acknowledged_conditions()
    {
        var assessment = Assessed();
        var open = workflow.AssignAssessments([(OtherLeader, null, null, true, null)])[0];
        var included = new[] { assessment.SubmissionId!.Value };
        void Recommend(IReadOnlyDictionary<Guid, string> excluded, int evidence = 1, string? conditions = null, IReadOnlyList<Guid>? ids = null) =>
            workflow.SubmitRecommendation(ApplicationResearchRecommendationOutcome.ApproveOpinion, "Ja", conditions, ids ?? included, excluded, evidence, false, Now);

        // The open assessment is neither included nor excluded.
        Assert.Throws<ApplicationWorkflowException>(() => Recommend(new Dictionary<Guid, string>()));
        // The exclusion reason is blank.
        Assert.Throws<ApplicationWorkflowException>(() => Recommend(new Dictionary<Guid, string> { [open.Id] = " " }));
        // Evidence version 0 is stale; the current version is 1.
        Assert.Throws<ApplicationWorkflowException>(() => Recommend(new Dictionary<Guid, string> { [open.Id] = "Ikke nødvendig" }, evidence: 0));
        // Conditions are given while the acknowledgement flag is false.
        Assert.Throws<ApplicationWorkflowException>(() => Recommend(new Dictionary<Guid, string> { [open.Id] = "Ikke nødvendig" }, conditions: "Vilkår"));
        // The included id is not a submission of any assessment.
        Assert.Throws<ApplicationWorkflowException>(() => Recommend(new Dictionary<Guid, string> { [open.Id] = "Ikke nødvendig" }, ids: [Guid.NewGuid()]));
        Recommend(new Dictionary<Guid, string> { [open.Id] = "Ikke nødvendig" });
        Assert.Equal(ApplicationInternalWorkflowStage.Decision, workflow.Stage);

        // Returning for review moves the stage back to Assessment, invalidates the recommendation
        // and reopens the named assessment.
        workflow.ReturnForReview("Mer vurdering", [assessment.Id]);
        Assert.Equal((ApplicationInternalWorkflowStage.Assessment, false, ApplicationAssessmentState.Open),
            (workflow.Stage, workflow.Recommendation!.IsValid, assessment.State));
        // Without a valid recommendation, the approval case cannot be linked.
        Assert.Throws<ApplicationWorkflowException>(() => workflow.LinkApprovalCase(70, 1, false));
    }

    [Fact]
    public void The_domain_refuses_follow_up_reviews_by_others_insufficient_reviews_without_a_date_and_cancelling_closed_ones()
    {
        var followUp = workflow.CreateFollowUp(Sic, "Spørsmål", Sic, [], null);
        // Reviewing before any receipt is recorded is refused.
        Assert.Throws<ApplicationWorkflowException>(() => followUp.Review(Sic, true, "For tidlig", null));
        workflow.RecordFollowUpReceipt(followUp, "E-post", Now, "Ref", null, []);
        Assert.Throws<ApplicationWorkflowException>(() => followUp.Review(HeadOfResearch, true, "Ikke min", null));
        // An insufficient review needs a new date.
        Assert.Throws<ApplicationWorkflowException>(() => followUp.Review(Sic, false, "Mangler", null));
        // The receipt raised the follow-up's version, so 0 is stale.
        Assert.Throws<ApplicationWorkflowException>(() => workflow.FollowUp(followUp.Id, 0));
        followUp.Review(Sic, true, "Ok", null);
        Assert.Throws<ApplicationWorkflowException>(() => followUp.Cancel("Sent"));
        workflow.Reject("Avslått");
        // A rejected workflow takes no new follow-ups.
        Assert.Throws<ApplicationWorkflowException>(() => workflow.CreateFollowUp(Sic, "Nytt", Sic, [], null));
    }

    [Fact]
    public void Actionability_follows_archive_writes_switch_assignment_and_the_state_of_the_assessments()
    {
        var sic = new ApplicationWorkflowQueueActor(Sic, true, false, false, true);
        var headOfResearch = new ApplicationWorkflowQueueActor(HeadOfResearch, false, true, false, true);
        var leader = new ApplicationWorkflowQueueActor(ProjectLeader, false, false, true, true);
        // The state is at the Assessment stage, assigned to HeadOfResearch, with one ProjectLeader
        // assessment for each given state.
        ApplicationWorkflowActionabilityState State(DateTime? archivedAt = null, bool initialized = true, params ApplicationAssessmentState[] states) => new(
            ApplicationInternalWorkflowStage.Assessment, ApplicationStatus.Submitted, archivedAt, HeadOfResearch, initialized, false,
            [.. states.Select(s => new ApplicationWorkflowAssessmentActionState(Guid.NewGuid(), ProjectLeader, s, false))], []);
        IReadOnlySet<ApplicationWorkflowCapability> Allowed(ApplicationWorkflowQueueActor actor, ApplicationWorkflowActionabilityState state) =>
            ApplicationWorkflowActionabilityDecision.Evaluate(actor, state).AllowedCapabilities;

        // An archived application offers only Restore.
        Assert.Equal([ApplicationWorkflowCapability.Restore], Allowed(sic, State(archivedAt: Now)));
        Assert.Empty(Allowed(sic with { WritesEnabled = false }, State()));
        Assert.Empty(Allowed(sic, State(initialized: false)));
        Assert.Contains(ApplicationWorkflowCapability.SubmitRecommendation, Allowed(headOfResearch, State(states: ApplicationAssessmentState.Submitted)));
        // One assessment that is still open blocks the recommendation.
        Assert.DoesNotContain(ApplicationWorkflowCapability.SubmitRecommendation,
            Allowed(headOfResearch, State(states: [ApplicationAssessmentState.Submitted, ApplicationAssessmentState.Open])));
        // A research leader who is not the assigned one gets nothing.
        Assert.Empty(Allowed(headOfResearch with { EmployeeId = 9 }, State(states: ApplicationAssessmentState.Submitted)));
        // The leader who owns an open assessment may edit its draft and submit it.
        Assert.Equal([ApplicationWorkflowCapability.EditOwnAssessmentDraft, ApplicationWorkflowCapability.SubmitOwnAssessment],
            Allowed(leader, State(states: ApplicationAssessmentState.Open)).Order());
        Assert.Empty(Allowed(leader with { EmployeeId = OtherLeader }, State(states: ApplicationAssessmentState.Open)));
    }
}
