/*
 * Two immutable positional records carry a person application's detail data: the source record
 * holds the submission's stored fields and embeds the workflow snapshot, which groups stage,
 * billing, attestations and decision entries.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

/// <summary>
/// The trailing correction parameter defaults to null, so constructor calls can omit it; record
/// equality compares every field, but Attachments compares by list reference, not contents.
/// </summary>
public sealed record PersonApplicationDetailSource(
    Guid Id,
    string SubmissionNumber,
    ApprovalTypeId ApprovalTypeId,
    string PersonApprovalSubtype,
    DateTime SubmittedAt,
    int WorkflowVersion,
    ApplicationStatus Status,
    string PayloadJson,
    int PayloadSchemaVersion,
    string? ContractPdfPath,
    string? RejectionReason,
    string? TransferredApprovalNote,
    DateTime? ArchivedAt,
    PersonApplicationWorkflowSnapshot Workflow,
    PersonApplicationLinkedCertificateDto? Certificate,
    IReadOnlyList<ApplicationSubmissionAttachmentDto> Attachments,
    PersonApplicationDisciplineReference Discipline,
    PersonApplicationIssuerReference SuggestedIssuer,
    PersonApplicationTypeCorrectionDto? ApplicationTypeCorrection = null);

/// <summary>
/// HandledApplicationType likewise defaults to null, while the four decision entries must always be
/// supplied.
/// </summary>
public sealed record PersonApplicationWorkflowSnapshot(
    PersonApplicationStage Stage,
    string? MigrationReviewReason,
    bool RequiresMigrationReview,
    PersonApplicationBillingDto Billing,
    PersonApplicationAttestationDto PaymentReceived,
    PersonApplicationAttestationDto ReadyForPublication,
    PersonApplicationCertificateHandoff? CertificateHandoff,
    PersonApplicationDecisionEntryDto Approved,
    PersonApplicationDecisionEntryDto Rejected,
    PersonApplicationDecisionEntryDto SentToPublication,
    PersonApplicationDecisionEntryDto PublicationConfirmed,
    string? HandledApplicationType = null);
