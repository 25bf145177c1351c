/*
 * Lists workflow actions from intake through assessments, follow-ups and approval cases to reject,
 * archive, restore and unlink. The values are implicit, so inserting a member renumbers every
 * later member.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

public enum ApplicationWorkflowCapability
{
    CompleteIntake,
    AssignAssessments,
    EditOwnAssessmentDraft,
    SubmitOwnAssessment,
    RequestAssessmentClarification,
    ResolveAssessmentClarification,
    ReopenAssessment,
    CancelAssessment,
    ReassignAssessment,
    SetAssessmentDueDate,
    SubmitRecommendation,
    ReturnForReview,
    CreateFollowUp,
    RecordFollowUpReceipt,
    ReviewFollowUp,
    CreateApprovalCase,
    LinkApprovalCase,
    Reject,
    Archive,
    Restore,
    Unlink,
    CancelFollowUp,
    RecordFollowUpContact
}
