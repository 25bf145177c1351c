/*
 * Immutable request record carrying required workflow metadata, an expected follow-up version, a
 * sufficiency verdict and a reason.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// NextFollowUpDate is nullable, so a review can leave it unset.
/// </summary>
public sealed record ReviewApplicationFollowUpCommand(
	[property: Required]
	ApplicationWorkflowCommandMetadata Metadata,
	int ExpectedFollowUpVersion,
	bool Sufficient,
	string Reason,
	DateTime? NextFollowUpDate);
