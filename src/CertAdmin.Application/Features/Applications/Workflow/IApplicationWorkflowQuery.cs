/*
 * Declares the workflow reads. One builds a queue result from a query and the acting user. The
 * other returns a nullable detail for one application within a read access scope.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

public interface IApplicationWorkflowQuery
{
    Task<ApplicationWorkflowQueueResult> GetQueueAsync(
        ApplicationWorkflowQueueQuery query,
        ApplicationWorkflowQueueActor actor,
        CancellationToken cancellationToken = default);

    Task<ApplicationWorkflowDetailDto?> GetDetailAsync(
        Guid id,
        ApplicationReadAccessScope accessScope,
        CancellationToken cancellationToken = default);
}
