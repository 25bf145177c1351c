/*
 * Immutable records carry the input for three application workflow steps: finishing intake review,
 * assigning assessments to project leaders and saving an assessment draft. Members marked Required
 * are flagged for DataAnnotations validation, and nullable members may be left null.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// The workflow version is optional here, while the assessment version and the client operation id
/// must always be supplied.
/// </summary>
public sealed record ApplicationAssessmentCommandMetadata(int? ExpectedWorkflowVersion, int ExpectedAssessmentVersion, Guid ClientOperationId);

/// <summary>
/// ReviewedApprovalTypeId defaults to null, so callers may leave it out.
/// </summary>
public sealed record CompleteApplicationIntakeCommand([Required] ApplicationWorkflowCommandMetadata Metadata, int HeadOfResearchId, int? ReviewedCompanyId, string? ReviewedCompanyName, string? ReviewedCompanyOrganizationNumber, string? ReviewedClassification, string? ReviewedProductType, [Required] IReadOnlyList<int> ReviewedProductGroupIds, string? Reason, ApprovalTypeId? ReviewedApprovalTypeId = null);

public sealed record ApplicationAssessmentAssignment(int ProjectLeaderId, string? SubjectArea, string? Question, bool IsRequired, DateTime? DueDate);

public sealed record AssignApplicationAssessmentsCommand([Required] ApplicationWorkflowCommandMetadata Metadata, [Required] IReadOnlyList<ApplicationAssessmentAssignment> Assignments, string? Reason);

public sealed record SaveApplicationAssessmentDraftCommand([Required] ApplicationAssessmentCommandMetadata Metadata, string? Rationale, string? Conditions, [Required] IReadOnlyList<Guid> EvidenceIds);
