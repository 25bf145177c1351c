/*
 * Models the internal handling of a product application as a workflow object whose methods guard
 * each change with Require and throw ApplicationWorkflowException when a precondition fails. The
 * workflow holds the stage, the assessments, the recommendation and the follow-ups. Assessments
 * and follow-ups are looked up by ID plus an expected version, and every change to them raises
 * their own Version. EvidenceVersion ties submitted assessments and follow-up receipts to the
 * recommendation, which must be submitted against the latest value. Callers record each
 * carried-out change with Commit, so that VersionAfter can recognise a repeated client operation.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

/// <summary>
/// The internal handling of a product application: SIC completes the intake and picks the head of research,
/// who has project leaders assess it and then recommends; SIC follows up with the applicant, and closes the
/// application by linking the approval case or rejecting it. Each change raises the workflow version and is
/// remembered by the client operation that made it. A change the current state does not allow throws
/// <see cref="ApplicationWorkflowException"/>.
/// </summary>
public class ApplicationInternalWorkflow
{
    /// <summary>
    /// Maps each client operation ID to the workflow version its change produced; Commit writes it
    /// and VersionAfter reads it.
    /// </summary>
    private readonly Dictionary<Guid, int> operations = [];

    public ApplicationInternalWorkflowStage Stage { get; private set; }

    /// <summary>
    /// Counts committed changes and is raised only by Commit, never by the state methods
    /// themselves; the first Commit returns 1, and committing the same operation ID again raises
    /// the version and overwrites its entry.
    /// </summary>
    public int WorkflowVersion { get; private set; }

    /// <summary>Raised by each submitted assessment and each receipt from the applicant.</summary>
    public int EvidenceVersion { get; private set; }

    public int? AssignedHeadOfResearchId { get; private set; }

    public ApplicationReviewedData? ReviewedData { get; private set; }

    public List<ApplicationAssessment> Assessments { get; } = [];

    public ApplicationRecommendation? Recommendation { get; private set; }

    public List<ApplicationFollowUp> FollowUps { get; } = [];

    public int? LinkedApprovalId { get; private set; }

    public DateTime? ArchivedAt { get; private set; }

    public string? LastReason { get; private set; }

    /// <summary>The workflow version a client operation left, when it was already carried out.</summary>
    public int? VersionAfter(Guid clientOperationId) =>
        operations.TryGetValue(clientOperationId, out var version) ? version : null;

    /// <summary>Records a carried-out change: raises the version and remembers the operation.</summary>
    public int Commit(Guid clientOperationId) => operations[clientOperationId] = ++WorkflowVersion;

    /// <summary>
    /// Allowed only in Intake; it overwrites LastReason even with null and moves the application to
    /// Assessment.
    /// </summary>
    public void CompleteIntake(int headOfResearchId, ApplicationReviewedData reviewedData, string? reason)
    {
        Require(Stage == ApplicationInternalWorkflowStage.Intake, "The intake is already completed.");
        AssignedHeadOfResearchId = headOfResearchId;
        ReviewedData = reviewedData;
        LastReason = reason;
        Stage = ApplicationInternalWorkflowStage.Assessment;
    }

    /// <summary>
    /// ToList makes the instances added to Assessments the same ones returned; a lazy sequence
    /// enumerated twice would build new assessments with new Guid IDs. An empty input adds nothing
    /// but still overwrites LastReason.
    /// </summary>
    public IReadOnlyList<ApplicationAssessment> AssignAssessments(
        IEnumerable<(int ProjectLeaderId, string? SubjectArea, string? Question, bool IsRequired, DateTime? DueDate)> assignments,
        string? reason = null)
    {
        Require(Stage == ApplicationInternalWorkflowStage.Assessment, "Assessments are assigned while the application is assessed.");
        var assigned = assignments.Select(a => new ApplicationAssessment(a.ProjectLeaderId, a.SubjectArea, a.Question, a.IsRequired, a.DueDate)).ToList();
        Assessments.AddRange(assigned);
        LastReason = reason;
        return assigned;
    }

    /// <summary>
    /// Looks up by ID first, so an unknown ID reports not found before the stage check. The
    /// expected version rejects a stale caller: expectedVersion 3 fails once a draft save has
    /// raised Version to 4.
    /// </summary>
    public ApplicationAssessment Assessment(Guid assessmentId, int expectedVersion)
    {
        var assessment = Assessments.SingleOrDefault(a => a.Id == assessmentId)
            ?? throw new ApplicationWorkflowException("The assessment was not found.");
        Require(Stage == ApplicationInternalWorkflowStage.Assessment, "Assessments change while the application is assessed.");
        Require(assessment.Version == expectedVersion, "The assessment changed before this action was completed.");
        return assessment;
    }

    /// <summary>
    /// Has no stage check of its own and relies on the assessment's owner and Open-state checks.
    /// EvidenceVersion rises only after Submit succeeds, which makes a recommendation prepared
    /// before this submission fail its evidence check.
    /// </summary>
    public void SubmitAssessment(
        ApplicationAssessment assessment, int projectLeaderId, ApplicationAssessmentOutcome outcome, string rationale, string? conditions,
        IReadOnlyList<Guid> evidenceIds, DateTime now)
    {
        assessment.Submit(projectLeaderId, outcome, rationale, conditions, evidenceIds, now);
        EvidenceVersion++;
    }

    /// <summary>
    /// LastReason is written only after the assessment change has passed its own checks; the same
    /// holds for the two methods below.
    /// </summary>
    public void ReopenAssessment(ApplicationAssessment assessment, string reason, DateTime? dueDate)
    {
        assessment.Reopen(dueDate);
        LastReason = reason;
    }

    public void ReassignAssessment(ApplicationAssessment assessment, int projectLeaderId, string reason, DateTime? dueDate)
    {
        assessment.Reassign(projectLeaderId, dueDate);
        LastReason = reason;
    }

    public void SetAssessmentDueDate(ApplicationAssessment assessment, string reason, DateTime? dueDate)
    {
        assessment.SetDueDate(dueDate);
        LastReason = reason;
    }

    /// <summary>
    /// Records the head of research's recommendation from the latest submissions of the assessments it
    /// includes; every other assessment that is not cancelled must be excluded with a reason.
    /// </summary>
    public void SubmitRecommendation(
        ApplicationResearchRecommendationOutcome outcome, string summary, string? conditions, IReadOnlyList<Guid> includedSubmissionIds,
        IReadOnlyDictionary<Guid, string> excludedAssignments, int expectedEvidenceVersion, bool conditionsAcknowledged, DateTime now)
    {
        Require(Stage == ApplicationInternalWorkflowStage.Assessment, "A recommendation is given while the application is assessed.");
        // Rejects a recommendation prepared against older evidence: with EvidenceVersion at 2
        // after one submission and one receipt, a client that read 1 is refused.
        Require(EvidenceVersion == expectedEvidenceVersion, "New evidence arrived before this recommendation was submitted.");
        Require(string.IsNullOrWhiteSpace(conditions) || conditionsAcknowledged, "The conditions must be acknowledged.");
        // Matches against each assessment's current SubmissionId, so the ID of a submission
        // replaced by a resubmission matches nothing. With [A, X] where X is stale, one match
        // against two distinct IDs throws; [A, A] gives one match against one distinct ID and
        // passes. A reopened assessment keeps its SubmissionId but is Open, so the Submitted check
        // rejects it.
        var included = Assessments.Where(a => a.SubmissionId is Guid id && includedSubmissionIds.Contains(id)).ToList();
        Require(included.Count == includedSubmissionIds.Distinct().Count() && included.All(a => a.State == ApplicationAssessmentState.Submitted),
            "Only the latest submissions of submitted assessments can be included.");
        // Each assessment must be cancelled, included, or listed in excludedAssignments with a
        // non-blank reason; an exclusion whose reason is whitespace does not count.
        Require(Assessments.All(a => a.State == ApplicationAssessmentState.Cancelled || included.Contains(a)
                || (excludedAssignments.TryGetValue(a.Id, out var why) && !string.IsNullOrWhiteSpace(why))),
            "Every assessment must be included or excluded with a reason.");
        // The version continues from the previous recommendation, even an invalidated one, and
        // starts at 1; the included IDs are copied into a new list.
        Recommendation = new ApplicationRecommendation((Recommendation?.Version ?? 0) + 1, outcome, summary, conditions, [.. includedSubmissionIds], now);
        Stage = ApplicationInternalWorkflowStage.Decision;
    }

    /// <summary>
    /// A null dueDate keeps each reopened assessment's current due date, because Reopen falls back
    /// to it.
    /// </summary>
    public void ReturnForReview(string reason, IReadOnlyList<Guid> assessmentIds, DateTime? dueDate = null)
    {
        Require(Stage == ApplicationInternalWorkflowStage.Decision && LinkedApprovalId is null, "Only a recommended application can be returned for review.");
        // Every listed ID must match an assessment, with duplicates counted once, and each matched
        // assessment must be Submitted or Reopen throws.
        var reopened = Assessments.Where(a => assessmentIds.Contains(a.Id)).ToList();
        Require(reopened.Count == assessmentIds.Distinct().Count(), "The assessment was not found.");
        reopened.ForEach(a => a.Reopen(dueDate));
        // The recommendation is kept but marked invalid, so LinkApprovalCase refuses it until a
        // new one is submitted, and that one takes the next version number.
        Recommendation?.Invalidate();
        LastReason = reason;
        Stage = ApplicationInternalWorkflowStage.Assessment;
    }

    /// <summary>
    /// Needs an unarchived application that is neither Completed nor Rejected; an empty list of
    /// affected assessments passes the existence check.
    /// </summary>
    public ApplicationFollowUp CreateFollowUp(int coordinatorEmployeeId, string question, int targetReviewerEmployeeId, IReadOnlyList<Guid> affectedAssessmentIds, DateTime? nextFollowUpDate)
    {
        RequireOpen();
        Require(affectedAssessmentIds.All(id => Assessments.Any(a => a.Id == id)), "The assessment was not found.");
        var followUp = new ApplicationFollowUp(coordinatorEmployeeId, question, targetReviewerEmployeeId, [.. affectedAssessmentIds], nextFollowUpDate);
        FollowUps.Add(followUp);
        return followUp;
    }

    /// <summary>
    /// Checks only the follow-up's version, not the workflow stage or archive state.
    /// </summary>
    public ApplicationFollowUp FollowUp(Guid followUpId, int expectedVersion)
    {
        var followUp = FollowUps.SingleOrDefault(f => f.Id == followUpId)
            ?? throw new ApplicationWorkflowException("The follow-up was not found.");
        Require(followUp.Version == expectedVersion, "The follow-up changed before this action was completed.");
        return followUp;
    }

    public void RecordFollowUpReceipt(ApplicationFollowUp followUp, string channel, DateTime contactedAt, string reference, string? note, IReadOnlyList<Guid> attachmentIds)
    {
        followUp.RecordReceipt(channel, contactedAt, reference, note, attachmentIds);
        // A receipt counts as new evidence, so it raises EvidenceVersion just as a submitted
        // assessment does.
        EvidenceVersion++;
    }

    /// <summary>
    /// Allowed from any open stage, Intake and Decision included.
    /// </summary>
    public void Reject(string reason)
    {
        RequireOpen();
        LastReason = reason;
        Stage = ApplicationInternalWorkflowStage.Rejected;
    }

    /// <summary>
    /// Archiving leaves Stage as it is; it blocks only the methods that call RequireOpen, namely
    /// CreateFollowUp and Reject.
    /// </summary>
    public void Archive(string reason, DateTime now)
    {
        Require(ArchivedAt is null, "The application is already archived.");
        ArchivedAt = now;
        LastReason = reason;
    }

    public void Restore(string reason)
    {
        Require(ArchivedAt is not null, "The application is not archived.");
        ArchivedAt = null;
        LastReason = reason;
    }

    /// <summary>
    /// Requires Decision, a recommendation that has not been invalidated, and the recommendation
    /// version the caller saw. Conditions on the recommendation must be acknowledged, while blank
    /// conditions need no acknowledgement.
    /// </summary>
    public void LinkApprovalCase(int approvalId, int expectedRecommendationVersion, bool conditionsAcknowledged)
    {
        Require(Stage == ApplicationInternalWorkflowStage.Decision && Recommendation is { IsValid: true }, "The application has no valid recommendation.");
        // The null-forgiving operator is backed by the pattern check above, which has already
        // thrown if Recommendation is null.
        Require(Recommendation!.Version == expectedRecommendationVersion, "The recommendation changed before this action was completed.");
        Require(string.IsNullOrWhiteSpace(Recommendation.Conditions) || conditionsAcknowledged, "The conditions must be acknowledged.");
        LinkedApprovalId = approvalId;
        Stage = ApplicationInternalWorkflowStage.Completed;
    }

    /// <summary>
    /// Checks only that a case is linked, then returns the application to Decision with its
    /// recommendation unchanged, so LinkApprovalCase can run again.
    /// </summary>
    public void Unlink(string reason)
    {
        Require(LinkedApprovalId is not null, "The application has no linked approval case.");
        LinkedApprovalId = null;
        LastReason = reason;
        Stage = ApplicationInternalWorkflowStage.Decision;
    }

    private void RequireOpen() => Require(
        ArchivedAt is null && Stage is not (ApplicationInternalWorkflowStage.Completed or ApplicationInternalWorkflowStage.Rejected),
        "The application is closed.");

    /// <summary>
    /// Internal so that ApplicationAssessment and ApplicationFollowUp raise the same
    /// ApplicationWorkflowException.
    /// </summary>
    internal static void Require(bool condition, string message)
    {
        if (!condition)
        {
            throw new ApplicationWorkflowException(message);
        }
    }
}

/// <summary>The applicant data as SIC reviewed it at intake.</summary>
public sealed record ApplicationReviewedData(
    int? CompanyId, string? CompanyName, string? CompanyOrganizationNumber, string? Classification, string? ProductType,
    IReadOnlyList<int> ProductGroupIds, ApprovalTypeId? ApprovalTypeId);

/// <summary>A project leader's assessment: open (with a draft), submitted, in clarification, or cancelled.</summary>
public class ApplicationAssessment(int projectLeaderId, string? subjectArea, string? question, bool isRequired, DateTime? dueDate)
{
    /// <summary>
    /// Each instance gets a fresh ID when it is constructed.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();
    public int ProjectLeaderId { get; private set; } = projectLeaderId;
    public string? SubjectArea { get; } = subjectArea;
    public string? Question { get; } = question;
    public bool IsRequired { get; } = isRequired;
    public DateTime? DueDate { get; private set; } = dueDate;
    public ApplicationAssessmentState State { get; private set; }
    /// <summary>
    /// Raised by every change to the assessment; it is the token that the workflow's Assessment
    /// lookup compares.
    /// </summary>
    public int Version { get; private set; }
    /// <summary>
    /// Counts reassignments only; state changes leave it alone.
    /// </summary>
    public int AssignmentRevision { get; private set; }
    public string? Rationale { get; private set; }
    public string? Conditions { get; private set; }
    public IReadOnlyList<Guid> EvidenceIds { get; private set; } = [];
    public ApplicationAssessmentOutcome? Outcome { get; private set; }
    public Guid? SubmissionId { get; private set; }
    public DateTime? SubmittedAt { get; private set; }
    public string? Note { get; private set; }

    /// <summary>When the head of research looks at the assessment again after asking for clarification.</summary>
    public DateTime? NextReviewDate { get; private set; }

    /// <summary>
    /// Only the assigned project leader may save, and only while Open; the three draft fields are
    /// replaced together and Version rises.
    /// </summary>
    public void SaveDraft(int projectLeaderId, string? rationale, string? conditions, IReadOnlyList<Guid> evidenceIds)
    {
        RequireOwnOpen(projectLeaderId);
        (Rationale, Conditions, EvidenceIds) = (rationale, conditions, evidenceIds);
        Version++;
    }

    /// <summary>
    /// Each submission gets a new SubmissionId, so a resubmission after Reopen replaces the ID a
    /// recommendation can include.
    /// </summary>
    internal void Submit(int projectLeaderId, ApplicationAssessmentOutcome outcome, string rationale, string? conditions, IReadOnlyList<Guid> evidenceIds, DateTime now)
    {
        RequireOwnOpen(projectLeaderId);
        (Outcome, Rationale, Conditions, EvidenceIds, SubmittedAt) = (outcome, rationale, conditions, evidenceIds, now);
        SubmissionId = Guid.NewGuid();
        Move(ApplicationAssessmentState.Submitted);
    }

    /// <summary>
    /// Allowed only from Submitted; the question overwrites Note, and a null review date clears any
    /// earlier one.
    /// </summary>
    public void RequestClarification(string question, DateTime? nextReviewDate = null)
    {
        RequireState(ApplicationAssessmentState.Submitted);
        (Note, NextReviewDate) = (question, nextReviewDate);
        Move(ApplicationAssessmentState.ClarificationRequested);
    }

    /// <summary>
    /// True sends the assessment back to Open for the project leader; false returns it to Submitted
    /// with its SubmissionId unchanged, so it can still be included.
    /// </summary>
    public void ResolveClarification(string resolution, bool resumeAssessment)
    {
        RequireState(ApplicationAssessmentState.ClarificationRequested);
        Note = resolution;
        Move(resumeAssessment ? ApplicationAssessmentState.Open : ApplicationAssessmentState.Submitted);
    }

    public void Reopen(DateTime? dueDate)
    {
        RequireState(ApplicationAssessmentState.Submitted);
        // A null due date keeps the current one.
        DueDate = dueDate ?? DueDate;
        Move(ApplicationAssessmentState.Open);
    }

    /// <summary>
    /// Allowed from Open or ClarificationRequested; the reason overwrites Note.
    /// </summary>
    public void Cancel(string reason)
    {
        ApplicationInternalWorkflow.Require(State is ApplicationAssessmentState.Open or ApplicationAssessmentState.ClarificationRequested,
            "Only an open assessment can be cancelled.");
        Note = reason;
        Move(ApplicationAssessmentState.Cancelled);
    }

    /// <summary>
    /// Reassigning to the current leader throws, and a null dueDate keeps the old one. The state
    /// stays Open, so Version is raised directly rather than through Move.
    /// </summary>
    public void Reassign(int projectLeaderId, DateTime? dueDate)
    {
        RequireState(ApplicationAssessmentState.Open);
        ApplicationInternalWorkflow.Require(projectLeaderId != ProjectLeaderId, "The assessment is already assigned to this project leader.");
        (ProjectLeaderId, DueDate) = (projectLeaderId, dueDate ?? DueDate);
        AssignmentRevision++;
        Version++;
    }

    /// <summary>
    /// Unlike Reopen and Reassign, a null here clears the due date.
    /// </summary>
    public void SetDueDate(DateTime? dueDate)
    {
        ApplicationInternalWorkflow.Require(State is ApplicationAssessmentState.Open or ApplicationAssessmentState.ClarificationRequested,
            "Only an open assessment has a due date.");
        DueDate = dueDate;
        Version++;
    }

    private void RequireOwnOpen(int projectLeaderId)
    {
        ApplicationInternalWorkflow.Require(projectLeaderId == ProjectLeaderId, "Only the assigned project leader works on the assessment.");
        RequireState(ApplicationAssessmentState.Open);
    }

    private void RequireState(ApplicationAssessmentState state) =>
        ApplicationInternalWorkflow.Require(State == state, $"The assessment is {State}, not {state}.");

    /// <summary>
    /// Every state transition goes through here, so each one raises Version.
    /// </summary>
    private void Move(ApplicationAssessmentState state)
    {
        State = state;
        Version++;
    }
}

/// <summary>The head of research's recommendation; returning the application for review invalidates it.</summary>
public class ApplicationRecommendation(
    int version, ApplicationResearchRecommendationOutcome outcome, string summary, string? conditions, IReadOnlyList<Guid> includedSubmissionIds, DateTime submittedAt)
{
    public int Version { get; } = version;
    public ApplicationResearchRecommendationOutcome Outcome { get; } = outcome;
    public string Summary { get; } = summary;
    public string? Conditions { get; } = conditions;
    public IReadOnlyList<Guid> IncludedSubmissionIds { get; } = includedSubmissionIds;
    public DateTime SubmittedAt { get; } = submittedAt;
    /// <summary>
    /// The only member that can change; Invalidate sets it false when the application is returned
    /// for review.
    /// </summary>
    public bool IsValid { get; private set; } = true;

    internal void Invalidate() => IsValid = false;
}

/// <summary>
/// A follow-up with the applicant: awaiting the applicant (with contacts logged) until a receipt arrives,
/// then awaiting the target reviewer, who closes it or sends it back to the applicant.
/// </summary>
public class ApplicationFollowUp(int coordinatorEmployeeId, string question, int targetReviewerEmployeeId, IReadOnlyList<Guid> affectedAssessmentIds, DateTime? nextFollowUpDate)
{
    public Guid Id { get; } = Guid.NewGuid();
    public int CoordinatorEmployeeId { get; } = coordinatorEmployeeId;
    public string Question { get; } = question;
    public int TargetReviewerEmployeeId { get; } = targetReviewerEmployeeId;
    public IReadOnlyList<Guid> AffectedAssessmentIds { get; } = affectedAssessmentIds;
    public DateTime? NextFollowUpDate { get; private set; } = nextFollowUpDate;
    public ApplicationFollowUpState State { get; private set; }
    public int Version { get; private set; }
    /// <summary>
    /// Records every contact, including the one logged by a receipt, as channel, time and
    /// reference.
    /// </summary>
    public List<(string Channel, DateTime ContactedAt, string Reference)> Contacts { get; } = [];
    public string? Note { get; private set; }
    public IReadOnlyList<Guid> AttachmentIds { get; private set; } = [];

    /// <summary>
    /// Allowed only while awaiting the applicant; the given next date replaces the old one, null
    /// included.
    /// </summary>
    public void RecordContact(string channel, DateTime contactedAt, string reference, DateTime? nextFollowUpDate)
    {
        RequireState(ApplicationFollowUpState.AwaitingApplicant);
        Contacts.Add((channel, contactedAt, reference));
        NextFollowUpDate = nextFollowUpDate;
        Version++;
    }

    /// <summary>
    /// Goes through RecordContact, so it needs AwaitingApplicant, logs the contact, clears the next
    /// follow-up date and raises Version once before the state becomes AwaitingReview.
    /// </summary>
    internal void RecordReceipt(string channel, DateTime contactedAt, string reference, string? note, IReadOnlyList<Guid> attachmentIds)
    {
        RecordContact(channel, contactedAt, reference, null);
        (Note, AttachmentIds, State) = (note, attachmentIds, ApplicationFollowUpState.AwaitingReview);
    }

    /// <summary>
    /// Only the target reviewer may review, and only in AwaitingReview. Sufficient closes the
    /// follow-up and clears the next date; insufficient needs a next date and sends it back to
    /// AwaitingApplicant, where more contacts and a new receipt can follow.
    /// </summary>
    public void Review(int reviewerEmployeeId, bool sufficient, string reason, DateTime? nextFollowUpDate)
    {
        RequireState(ApplicationFollowUpState.AwaitingReview);
        ApplicationInternalWorkflow.Require(reviewerEmployeeId == TargetReviewerEmployeeId, "Only the target reviewer reviews the follow-up.");
        ApplicationInternalWorkflow.Require(sufficient || nextFollowUpDate is not null, "An insufficient receipt needs a next follow-up date.");
        (Note, NextFollowUpDate) = (reason, sufficient ? null : nextFollowUpDate);
        State = sufficient ? ApplicationFollowUpState.Closed : ApplicationFollowUpState.AwaitingApplicant;
        Version++;
    }

    /// <summary>
    /// Allowed from either open state; a null reason clears Note.
    /// </summary>
    public void Cancel(string? reason)
    {
        ApplicationInternalWorkflow.Require(State is ApplicationFollowUpState.AwaitingApplicant or ApplicationFollowUpState.AwaitingReview,
            "Only an open follow-up can be cancelled.");
        Note = reason;
        State = ApplicationFollowUpState.Cancelled;
        Version++;
    }

    private void RequireState(ApplicationFollowUpState state) =>
        ApplicationInternalWorkflow.Require(State == state, $"The follow-up is {State}, not {state}.");
}
