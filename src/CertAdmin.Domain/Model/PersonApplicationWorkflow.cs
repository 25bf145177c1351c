using CertAdmin.Domain.Utility;

namespace CertAdmin.Domain.Model;

/// <summary>
/// The handling of a person application: received, then approved with a certificate handoff. A legacy
/// submission whose processed approval is not a person certificate waits for migration review.
/// </summary>
public class PersonApplicationWorkflow
{
    public PersonApplicationStage Stage { get; private set; }

    public bool RequiresMigrationReview { get; private set; }

    public string? MigrationReviewReason { get; private set; }

    public DateTime InitializedAt { get; private set; }

    public PersonApplicationCertificateHandoff? CertificateHandoff { get; private set; }

    public int? PersonApprovalId { get; private set; }

    public int? ApprovedByEmployeeId { get; private set; }

    public string? ApprovedByName { get; private set; }

    public DateTime? ApprovedAt { get; private set; }

    public string? ApprovalNote { get; private set; }

    public string? HandledApplicationType { get; private set; }

    public string? TypeCorrectionReason { get; private set; }

    public int? TypeCorrectedByEmployeeId { get; private set; }

    public DateTime? TypeCorrectedAt { get; private set; }

    public DateTime? NotificationSentAt { get; private set; }

    /// <summary>
    /// Starts the workflow of a submission. A legacy submission already processed into a person certificate
    /// starts approved with it; one whose processed approval is something else needs migration review.
    /// </summary>
    public static PersonApplicationWorkflow Start(DateTime now, int? processedPersonApprovalId, string? migrationReviewReason) => new()
    {
        Stage = processedPersonApprovalId is null ? PersonApplicationStage.Received : PersonApplicationStage.Approved,
        PersonApprovalId = processedPersonApprovalId,
        CertificateHandoff = processedPersonApprovalId is null ? null : PersonApplicationCertificateHandoff.ExistingApproval,
        RequiresMigrationReview = migrationReviewReason is not null,
        MigrationReviewReason = migrationReviewReason,
        InitializedAt = now
    };

    public void Approve(
        PersonApplicationCertificateHandoff handoff, int personApprovalId, int employeeId, string? employeeName, DateTime now, string? note)
    {
        Stage = PersonApplicationStage.Approved;
        CertificateHandoff = handoff;
        PersonApprovalId = personApprovalId;
        ApprovedByEmployeeId = employeeId;
        ApprovedByName = employeeName;
        ApprovedAt = now;
        ApprovalNote = note;
    }

    public void CorrectApplicationType(string applicationType, string reason, int employeeId, DateTime now)
    {
        HandledApplicationType = applicationType;
        TypeCorrectionReason = reason;
        TypeCorrectedByEmployeeId = employeeId;
        TypeCorrectedAt = now;
    }

    public void MarkNotificationSent(DateTime now) => NotificationSentAt = now;
}
