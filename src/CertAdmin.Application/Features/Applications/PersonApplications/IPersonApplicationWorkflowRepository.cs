/*
 * Declares a generic runner that hands the application submission for a Guid to a caller's async
 * operation and returns whatever that operation returns.
 */
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

public interface IPersonApplicationWorkflowRepository
{
    Task<TResult> ExecuteLockedAsync<TResult>(
        Guid applicationId,
        Func<ApplicationSubmission, CancellationToken, Task<TResult>> operation,
        CancellationToken cancellationToken = default);
}
