/*
 * Declares a two-step attachment registration on a follow-up. The check returns a plain Result.
 * Both the check and the registration take the application, follow-up, actor and both expected
 * versions.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Applications.Workflow;

public interface IApplicationWorkflowAttachmentRegistration
{
    Task<Result> CanRegisterAsync(
        Guid applicationId,
        Guid followUpId,
        int actorEmployeeId,
        int expectedWorkflowVersion,
        int expectedFollowUpVersion,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same arguments as the check plus the attachment, so a caller can check first and
    /// then register with the same versions.
    /// </summary>
    Task<Result<ApplicationInternalAttachmentRegistrationResult>> RegisterAsync(
        Guid applicationId,
        Guid followUpId,
        int actorEmployeeId,
        int expectedWorkflowVersion,
        int expectedFollowUpVersion,
        ApplicationInternalAttachmentRegistration attachment,
        CancellationToken cancellationToken = default);
}
