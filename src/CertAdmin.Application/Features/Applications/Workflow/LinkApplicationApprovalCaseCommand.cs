/*
 * Immutable request record carrying required workflow metadata, an approval id, an expected
 * recommendation version and a conditions-acknowledged flag.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed record LinkApplicationApprovalCaseCommand(
	[property: Required]
	ApplicationWorkflowCommandMetadata Metadata,
	int ApprovalId,
	int ExpectedRecommendationVersion,
	bool ConditionsAcknowledged);
