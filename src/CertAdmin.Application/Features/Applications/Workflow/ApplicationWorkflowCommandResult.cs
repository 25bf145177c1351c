/*
 * Returns a workflow command's outcome: version, result identity, replay flag and full detail.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed record ApplicationWorkflowCommandResult(
    Guid ApplicationId,
    int WorkflowVersion,
    string ResultIdentity,
    bool Replayed,
    ApplicationWorkflowDetailDto Detail);
