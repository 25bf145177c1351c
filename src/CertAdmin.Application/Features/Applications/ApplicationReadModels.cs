using System.ComponentModel.DataAnnotations;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications;

/// <summary>A stored file of the application.</summary>
public sealed record ApplicationFileReference(string StoragePath, string FileName, string ContentType);

/// <summary>
/// The details of an incoming application. The kind-specific data travels in the payload.</summary>
public class ApplicationSubmissionDetailDto
{
    /// <summary>Id</summary>
    [Required] public Guid Id { get; set; }

    /// <summary>The application's number.</summary>
    [Required] public string SubmissionNumber { get; set; }

    /// <summary>The approval type applied for.</summary>
    [Required] public ApprovalTypeId ApprovalTypeId { get; set; }

    /// <summary>The person approval subtype a person application applies for.</summary>
    public string? PersonApprovalSubtype { get; set; }

    /// <summary>The application's lifecycle status.</summary>
    [Required] public ApplicationStatus Status { get; set; }

    /// <summary>The kind of application.</summary>
    [Required] public ApplicationKind Kind { get; set; }

    /// <summary>The application's processing stage.</summary>
    [Required] public ApplicationProcessingStage ProcessingStage { get; set; }

    /// <summary>The applicant, a person.</summary>
    [Required] public int ApplicantPersonId { get; set; }

    /// <summary>The applicant's display name.</summary>
    [Required] public string ApplicantName { get; set; }

    /// <summary>The applicant's e-mail address.</summary>
    public string? ApplicantEmail { get; set; }

    /// <summary>The applicant's company.</summary>
    public int? CompanyId { get; set; }

    /// <summary>The name of the applicant's company.</summary>
    public string? CompanyName { get; set; }

    /// <summary>The organisation number of the applicant's company.</summary>
    public string? CompanyOrgNumber { get; set; }

    /// <summary>When the application was submitted.</summary>
    [Required] public DateTime SubmittedAt { get; set; }

    /// <summary>The kind-specific payload as JSON.</summary>
    [Required] public string PayloadJson { get; set; }

    /// <summary>The schema version of PayloadJson.</summary>
    [Required] public int PayloadSchemaVersion { get; set; }

    /// <summary>The path of the signed contract PDF.</summary>
    public string? ContractPdfPath { get; set; }

    /// <summary>The name of the person who signed the contract.</summary>
    public string? SignedName { get; set; }

    /// <summary>The date the contract was signed.</summary>
    public DateTime? SignedDate { get; set; }

    /// <summary>Why the application was rejected or withdrawn.</summary>
    public string? RejectionReason { get; set; }

    /// <summary>A note on the transferred approval.</summary>
    public string? TransferredApprovalNote { get; set; }

    /// <summary>The approval created from the application or linked to it.</summary>
    public int? ProcessedApprovalId { get; set; }

    /// <summary>The number of that approval.</summary>
    public string? ProcessedApprovalNumber { get; set; }

    /// <summary>The product's name.</summary>
    public string? ProductName { get; set; }

    /// <summary>The product groups of a product application.</summary>
    [Required] public IReadOnlyList<ApplicationProductGroupDto> ProductGroups { get; set; } = [];

    /// <summary>The guidelines given in the application.</summary>
    public string? Guidelines { get; set; }

    /// <summary>The specialist areas given in the application.</summary>
    public string? SpecialistAreas { get; set; }

    /// <summary>The head of research assigned to the application.</summary>
    public int? AssignedHeadOfResearchId { get; set; }

    /// <summary>The name of the head of research assigned to the application.</summary>
    public string? AssignedHeadOfResearchName { get; set; }

    /// <summary>When the head of research was assigned.</summary>
    public DateTime? AssignedAt { get; set; }

    /// <summary>The state of the application's review.</summary>
    [Required] public ApplicationSubmissionWorkflowDto Workflow { get; set; } = new();

    /// <summary>The application's attachments.</summary>
    [Required] public IReadOnlyList<ApplicationSubmissionAttachmentDto> Attachments { get; set; } = [];

    /// <summary>When the application was last forwarded to the head of research.</summary>
    public DateTime? LastForwardedAt { get; set; }

    /// <summary>When the application was archived.</summary>
    public DateTime? ArchivedAt { get; set; }

    /// <summary>The employee who archived the application.</summary>
    public int? ArchivedByEmployeeId { get; set; }

    /// <summary>The display name of that employee.</summary>
    public string? ArchivedByEmployeeName { get; set; }

    /// <summary>The other submission that already references the linked approval, reported by the change that links it.</summary>
    public string? ProcessedApprovalConflict { get; set; }
}

/// <summary>
/// The review state nested in the detail. Capabilities describe the current user, so two readers of
/// the same application can receive different flags.
/// </summary>
public sealed class ApplicationSubmissionWorkflowDto
{
    /// <summary>The current stage of the internal review.</summary>
    [Required] public ApplicationReviewStage Stage { get; set; }

    /// <summary>The version that guards against concurrent updates.</summary>
    [Required] public int Version { get; set; }

    /// <summary>The head of research assigned to the application.</summary>
    public ApplicationAssignedEmployeeDto? AssignedHeadOfResearch { get; set; }

    /// <summary>The project leaders given assessment tasks.</summary>
    [Required] public IReadOnlyList<ApplicationAssignedEmployeeDto> AssignedProjectLeaders { get; set; } = [];

    /// <summary>The history of forwards and returns.</summary>
    [Required] public IReadOnlyList<ApplicationWorkflowEventDto> History { get; set; } = [];

    /// <summary>What the current user may do, as the server decides.</summary>
    [Required] public ApplicationWorkflowCapabilitiesDto Capabilities { get; set; } = new();
}

/// <summary>
/// One assigned employee, used both for the head of research and for each project leader.
/// AssignedAt is null when no time of assignment is given.
/// </summary>
public sealed class ApplicationAssignedEmployeeDto
{
    /// <summary>The employee's id.</summary>
    [Required] public int EmployeeId { get; set; }

    /// <summary>The display name.</summary>
    [Required] public string Name { get; set; }

    /// <summary>When the employee was assigned.</summary>
    public DateTime? AssignedAt { get; set; }

}

/// <summary>
/// One entry of the review history. TargetRole and RecipientNames say whom a forward or return went
/// to.
/// </summary>
public sealed class ApplicationWorkflowEventDto
{
    /// <summary>The event's id.</summary>
    [Required] public long Id { get; set; }

    /// <summary>The kind of workflow action.</summary>
    [Required] public ApplicationWorkflowEventType Type { get; set; }

    /// <summary>The employee who carried out the action.</summary>
    [Required] public int ActorEmployeeId { get; set; }

    /// <summary>The display name of that employee.</summary>
    [Required] public string ActorName { get; set; }

    /// <summary>Whom the action was addressed to.</summary>
    [Required] public ApplicationWorkflowTargetRole TargetRole { get; set; }

    /// <summary>The names of the action's recipients.</summary>
    [Required] public IReadOnlyList<string> RecipientNames { get; set; } = [];

    /// <summary>The comment given with the action.</summary>
    public string? Comment { get; set; }

    /// <summary>When the action took place.</summary>
    [Required] public DateTime CreatedAt { get; set; }
}

/// <summary>
/// Every flag defaults to false, so a new instance grants no action until each flag is set.
/// </summary>
public sealed class ApplicationWorkflowCapabilitiesDto
{
    /// <summary>May update the review metadata.</summary>
    [Required] public bool CanEditReviewMetadata { get; set; }

    /// <summary>May forward the application to the head of research.</summary>
    [Required] public bool CanForwardToHeadOfResearch { get; set; }

    /// <summary>May forward the application to project leaders.</summary>
    [Required] public bool CanForwardToProjectLeaders { get; set; }

    /// <summary>May return the application to SIC.</summary>
    [Required] public bool CanReturnToSic { get; set; }

    /// <summary>May return the application to the head of research.</summary>
    [Required] public bool CanReturnToHeadOfResearch { get; set; }

    /// <summary>May reject the application; a rejection is final.</summary>
    [Required] public bool CanReject { get; set; }

    /// <summary>May archive the application.</summary>
    [Required] public bool CanArchive { get; set; }

    /// <summary>May restore the application from the archive to the stage it had.</summary>
    [Required] public bool CanRestore { get; set; }

    /// <summary>May create an approval.</summary>
    [Required] public bool CanCreateApproval { get; set; }

    /// <summary>May link an existing approval.</summary>
    [Required] public bool CanLinkApproval { get; set; }

    /// <summary>May unlink the approval.</summary>
    [Required] public bool CanUnlinkApproval { get; set; }
}

/// <summary>
/// A product group named in a product application.
/// </summary>
public sealed class ApplicationProductGroupDto
{
    [Required] public int Id { get; set; }
    [Required] public string Name { get; set; }
}

/// <summary>
/// A flattened row of the list. It carries counts, names and the latest workflow action in place of
/// the full attachments, assignments and history of the detail, so the list stays small.
/// </summary>
public class ApplicationSubmissionListItemDto
{
    /// <summary>Id</summary>
    [Required] public Guid Id { get; set; }

    /// <summary>The application's number.</summary>
    [Required] public string SubmissionNumber { get; set; }

    /// <summary>The approval type applied for.</summary>
    [Required] public ApprovalTypeId ApprovalTypeId { get; set; }

    /// <summary>The person approval subtype a person application applies for.</summary>
    public string? PersonApprovalSubtype { get; set; }

    /// <summary>The application's lifecycle status.</summary>
    [Required] public ApplicationStatus Status { get; set; }

    /// <summary>The kind of application.</summary>
    [Required] public ApplicationKind Kind { get; set; }

    /// <summary>The application's processing stage.</summary>
    [Required] public ApplicationProcessingStage ProcessingStage { get; set; }

    /// <summary>The stage of the internal review.</summary>
    [Required] public ApplicationReviewStage ReviewStage { get; set; }

    /// <summary>The applicant, a person.</summary>
    [Required] public int ApplicantPersonId { get; set; }

    /// <summary>The applicant's display name.</summary>
    [Required] public string ApplicantName { get; set; }

    /// <summary>The applicant's e-mail address.</summary>
    public string? ApplicantEmail { get; set; }

    /// <summary>The applicant's company.</summary>
    public int? CompanyId { get; set; }
    /// <summary>The name of the applicant's company.</summary>
    public string? CompanyName { get; set; }

    /// <summary>When the application was submitted.</summary>
    [Required] public DateTime SubmittedAt { get; set; }

    /// <summary>The number of attachments.</summary>
    [Required] public int AttachmentCount { get; set; }

    /// <summary>The approval created from the application or linked to it.</summary>
    public int? ProcessedApprovalId { get; set; }

    /// <summary>The number of that approval.</summary>
    public string? ProcessedApprovalNumber { get; set; }

    /// <summary>A note on the transferred approval.</summary>
    public string? TransferredApprovalNote { get; set; }

    /// <summary>The product's name.</summary>
    public string? ProductName { get; set; }
    /// <summary>The product groups of a product application.</summary>
    [Required] public IReadOnlyList<ApplicationProductGroupDto> ProductGroups { get; set; } = [];

    /// <summary>The guidelines given in the application.</summary>
    public string? Guidelines { get; set; }

    /// <summary>The specialist areas given in the application.</summary>
    public string? SpecialistAreas { get; set; }

    /// <summary>The head of research assigned to the application.</summary>
    public int? AssignedHeadOfResearchId { get; set; }
    /// <summary>The name of the head of research assigned to the application.</summary>
    public string? AssignedHeadOfResearchName { get; set; }

    /// <summary>The number of project leaders assigned.</summary>
    [Required] public int AssignedProjectLeaderCount { get; set; }

    /// <summary>When the head of research was assigned.</summary>
    public DateTime? AssignedAt { get; set; }

    /// <summary>The kind of the latest workflow action.</summary>
    public ApplicationWorkflowEventType? LastWorkflowEventType { get; set; }

    /// <summary>The comment given with the latest workflow action.</summary>
    public string? LatestWorkflowComment { get; set; }

    /// <summary>When the latest workflow action took place.</summary>
    public DateTime? WorkflowUpdatedAt { get; set; }

    /// <summary>The names of the assigned project leaders.</summary>
    [Required] public IReadOnlyList<string> AssignedProjectLeaderNames { get; set; } = [];

    /// <summary>When the application was last forwarded to the head of research.</summary>
    public DateTime? LastForwardedAt { get; set; }

    /// <summary>When the application was archived.</summary>
    public DateTime? ArchivedAt { get; set; }

    /// <summary>The employee who archived the application.</summary>
    public int? ArchivedByEmployeeId { get; set; }

    /// <summary>The display name of that employee.</summary>
    public string? ArchivedByEmployeeName { get; set; }
}

/// <summary>
/// The paging, filter and scope settings of a list read. Each nullable filter and ReturnedOnly
/// narrow the result, and Skip and Take choose the page.
/// </summary>
public class ApplicationSubmissionListParams
{
    /// <summary>
    /// The bounds for paging and search. Skip is at least 0, Take runs from 1 to 200, and the
    /// search text has at most 200 characters.
    /// </summary>
    public const int MinSkip = 0;
    public const int MinTake = 1;
    public const int MaxTake = 200;
    public const int MaxSearchLength = 200;

    /// <summary>
    /// Only applications in this lifecycle status.
    /// </summary>
    public ApplicationStatus? Status { get; set; }

    /// <summary>Only applications of this kind.</summary>
    public ApplicationKind? Kind { get; set; }

    /// <summary>Only applications in this processing stage.</summary>
    public ApplicationProcessingStage? Stage { get; set; }

    /// <summary>Only applications in this review stage.</summary>
    public ApplicationReviewStage? ReviewStage { get; set; }

    /// <summary>Only returned applications.</summary>
    public bool ReturnedOnly { get; set; }

    /// <summary>
    /// Only applications for this approval type.
    /// </summary>
    public ApprovalTypeId? ApprovalTypeId { get; set; }

    /// <summary>
    /// Free text to match. Its length is bounded by MaxSearchLength.
    /// </summary>
    public string? Search { get; set; }

    /// <summary>
    /// The lower bound of the date range.
    /// </summary>
    public DateTime? FromDate { get; set; }

    /// <summary>
    /// The upper bound of the date range.
    /// </summary>
    public DateTime? ToDate { get; set; }

    /// <summary>
    /// The number of matching applications passed over before the page starts. With Take 50, a Skip
    /// of 100 returns items 101 to 150, the third page.
    /// </summary>
    public int Skip { get; set; }

    /// <summary>
    /// The page size used when the caller gives none; 50 lies between MinTake and MaxTake.
    /// </summary>
    public int Take { get; set; } = 50;

    /// <summary>
    /// Server-derived role scope for application reads.
    /// Controllers and other adapters cannot provide this value.
    /// </summary>
    public ApplicationReadAccessScope AccessScope { get; set; } = ApplicationReadAccessScope.None;
}

public class ApplicationSubmissionListResultDto
{
    /// <summary>The number of applications in all.</summary>
    [Required] public int Total { get; set; }

    /// <summary>The applications on this page.</summary>
    [Required] public IReadOnlyList<ApplicationSubmissionListItemDto> Items { get; set; } = [];
}
