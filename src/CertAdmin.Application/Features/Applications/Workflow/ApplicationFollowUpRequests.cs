using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <param name="ExpectedFollowUpVersion">Optimistic-concurrency token for the follow-up case anchor.</param>
/// <param name="ContactedAt">UTC timestamp of the attempt; must not be in the future.</param>
/// <param name="NextFollowUpDate">
/// Follow-up due date agreed with the applicant; must be on or after the contact date.
/// </param>
public sealed record RecordApplicationFollowUpContactCommand(
	[property: Required]
	ApplicationWorkflowCommandMetadata Metadata,
	int ExpectedFollowUpVersion,
	string Channel,
	DateTime ContactedAt,
	string ContactReference,
	DateTime NextFollowUpDate);

/// <param name="InternalAttachmentIds">
/// Attachments previously uploaded on the application with <see cref="AttachmentDocumentCategories.InternalWorking"/>.
/// </param>
public sealed record RecordApplicationFollowUpReceiptCommand(
	[property: Required]
	ApplicationWorkflowCommandMetadata Metadata,
	int ExpectedFollowUpVersion,
	string Channel,
	DateTime ContactedAt,
	string ContactReference,
	string? ReceiptNote,
	[property: Required]
	IReadOnlyList<Guid> InternalAttachmentIds);
