/*
 * Two immutable value-equality records: one carries an attachment's identifier, storage reference
 * and file metadata, and the other returns the related identifiers with three integer version
 * counters.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed record ApplicationInternalAttachmentRegistration(
    Guid AttachmentId,
    string StorageReference,
    string OriginalFileName,
    string ContentType,
    long SizeBytes,
    string SourceDescription);

public sealed record ApplicationInternalAttachmentRegistrationResult(
    Guid ApplicationId,
    Guid FollowUpId,
    Guid AttachmentId,
    int WorkflowVersion,
    int FollowUpVersion,
    int EvidenceVersion);
