using CertAdmin.Application.Authentication;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications;

/// <summary>
/// Which applications an employee may read: all of them for Administrator and SIC-medarbeider; the product
/// applications assigned to them for heads of research and project leaders; the person applications for
/// person certification. Only SIC-medarbeider runs the product applications' review.
/// </summary>
public sealed record ApplicationReadAccessScope(
    int? EmployeeId,
    bool ReadsAllApplications,
    ApplicationProductReadScope ProductScope,
    bool ReadsPersonApplications,
    bool RunsReview = false)
{
    public static readonly ApplicationReadAccessScope None = new(null, false, ApplicationProductReadScope.None, false);

    public static ApplicationReadAccessScope For(CurrentEmployeeContext? employee)
    {
        if (employee is null)
        {
            return None;
        }

        bool Has(string role) => employee.Roles.Contains(role, StringComparer.OrdinalIgnoreCase);
        var readsAll = Has("Administrator") || Has("SIC-medarbeider");
        var productScope = (Has("Forskningsleder") ? ApplicationProductReadScope.AssignedHeadOfResearch : ApplicationProductReadScope.None)
            | (Has("Prosjektleder") ? ApplicationProductReadScope.AssignedProjectLeader : ApplicationProductReadScope.None);
        return new ApplicationReadAccessScope(employee.EmployeeId, readsAll, productScope, readsAll || Has("Personsertifisering"),
            Has("SIC-medarbeider"));
    }

    /// <summary>Whether the employee is the application's assigned head of research.</summary>
    public bool IsAssignedHeadOfResearch(int? assignedHeadOfResearchId) =>
        ProductScope.HasFlag(ApplicationProductReadScope.AssignedHeadOfResearch)
        && assignedHeadOfResearchId is not null
        && assignedHeadOfResearchId == EmployeeId;
}

/// <summary>
/// What the current reader may do with an application: SIC runs the review, and SIC and Administrator the
/// approval link, while the application is not archived; the assigned head of research forwards it to
/// project leaders or returns it to SIC. Each flag follows the rule of the service that carries out the action.
/// </summary>
public static class ApplicationWorkflowProjection
{
    public static ApplicationSubmissionDetailDto ApplyCapabilities(ApplicationSubmissionDetailDto detail, ApplicationReadAccessScope scope)
    {
        var workflow = detail.Workflow;
        var open = detail.ArchivedAt is null;
        var sic = scope.RunsReview && open;
        var linksApprovals = scope.ReadsAllApplications && open;
        var inSicReview = workflow.AssignedHeadOfResearch is null && workflow.AssignedProjectLeaders.Count == 0;
        var headOfResearch = open && scope.IsAssignedHeadOfResearch(workflow.AssignedHeadOfResearch?.EmployeeId);
        workflow.Capabilities = new ApplicationWorkflowCapabilitiesDto
        {
            CanEditReviewMetadata = sic,
            CanForwardToHeadOfResearch = sic && inSicReview,
            CanForwardToProjectLeaders = headOfResearch && workflow.AssignedProjectLeaders.Count == 0,
            CanReturnToSic = headOfResearch,
            CanReturnToHeadOfResearch = sic && workflow.AssignedHeadOfResearch is not null,
            CanReject = sic,
            CanArchive = sic,
            CanRestore = scope.RunsReview && !open,
            CanCreateApproval = sic && inSicReview && detail.ProcessedApprovalId is null,
            CanLinkApproval = linksApprovals && inSicReview && detail.ProcessedApprovalId is null,
            CanUnlinkApproval = linksApprovals && detail.ProcessedApprovalId is not null
        };
        return detail;
    }
}

/// <summary>What a workflow write did, and the application as it now stands.</summary>
public sealed record ApplicationWorkflowWriteResult(ApplicationWorkflowWriteStatus Status, ApplicationSubmissionDetailDto? Detail);

/// <summary>The state a status change is checked against.</summary>
public sealed record ApplicationSubmissionMutationState(
    ApplicationStatus Status,
    ApprovalTypeId ApprovalTypeId,
    DateTime? ArchivedAt,
    bool HasInternalWorkflow,
    bool HasPersonWorkflow,
    int? AssignedHeadOfResearchId,
    bool HasProjectLeaderAssignments);

public sealed class ApplicationStatusPatchDto
{
    public ApplicationStatus Status { get; set; }
    public string? RejectionReason { get; set; }
    public string? TransferredApprovalNote { get; set; }
    public int? ProcessedApprovalId { get; set; }
    public int? ExpectedWorkflowVersion { get; set; }
}

/// <summary>An application's attachment, fetched by its id.</summary>
public sealed class ApplicationSubmissionAttachmentDto
{
    public Guid Id { get; set; }
    public string FileName { get; set; } = string.Empty;
}

/// <summary>Who an application review is assigned to.</summary>
public sealed record ApplicationReviewWorkflowState(int? AssignedHeadOfResearchId);

/// <summary>A head of research that an application can be forwarded to.</summary>
public sealed record EligibleApplicationResearchLeader(int EmployeeId, string Name, string? Email);

/// <summary>A project leader in a head of research's group.</summary>
public sealed record EligibleApplicationProjectLeader(int EmployeeId, string Name);

public sealed class ApplicationReviewMetadataPatchDto
{
    public int ExpectedWorkflowVersion { get; set; }
    public List<int> ProductGroupIds { get; set; } = [];
}

public class ApplicationWorkflowVersionRequestDto
{
    public int ExpectedWorkflowVersion { get; set; }
}

public sealed class ApplicationForwardRequestDto : ApplicationWorkflowVersionRequestDto
{
    public int HeadOfResearchId { get; set; }
    public string? Comment { get; set; }
}

public sealed class ApplicationForwardToProjectLeadersRequestDto : ApplicationWorkflowVersionRequestDto
{
    public List<int> ProjectLeaderIds { get; set; } = [];
    public string? Comment { get; set; }
}

public sealed class ApplicationReturnRequestDto : ApplicationWorkflowVersionRequestDto
{
    public string? Comment { get; set; }
}

public sealed class ApplicationRejectRequestDto : ApplicationWorkflowVersionRequestDto
{
    public string Reason { get; set; } = string.Empty;
}

/// <summary>What an approval form can be prefilled from; the caller's query fills it.</summary>
public sealed class ApplicationPrefillSource
{
    public int? ResolvedCompanyId { get; set; }
    public string? OrgNumber { get; set; }
    public string? DisciplineName { get; set; }
}

/// <summary>
/// The company an application's applicant resolves to, by its id or organization number; the caller's query fills
/// it. No company id when none was found.
/// </summary>
public sealed class ApplicationCompanyResolution
{
    public int? CompanyId { get; set; }
    public string? CompanyName { get; set; }
    public string? OrgNumber { get; set; }
}

/// <summary>An approval prefill: the application's data with its company and discipline resolved.</summary>
public sealed record ApplicationApprovalPrefillDto(
    ApplicationPrefillSource Source,
    ApplicationCompanyResolution Company,
    int? ApprovalDisciplineId);
