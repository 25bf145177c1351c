/*
 * Resolves task recipients for one application from a collection of employee ids, returning a
 * read-only list.
 */
namespace CertAdmin.Application.Features.Applications.Processing;

public interface IApplicationWorkflowTaskRecipientQuery
{
    Task<IReadOnlyList<ApplicationWorkflowTaskRecipient>> GetRecipientsAsync(
        Guid applicationSubmissionId,
        IReadOnlyCollection<int> employeeIds,
        CancellationToken cancellationToken = default);
}
