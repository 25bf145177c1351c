/*
 * Like the person application runner, but the caller's operation receives both the submission and
 * its internal workflow entity, and the operation's result is returned.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

public interface IApplicationWorkflowRepository
{
    Task<TResult> ExecuteLockedAsync<TResult>(
        Guid applicationId,
        Func<Domain.Model.ApplicationSubmission, Domain.Model.ApplicationInternalWorkflow, CancellationToken, Task<TResult>> operation,
        CancellationToken cancellationToken = default);
}
