/*
 * Declares one asynchronous handoff step that receives the approval command, the acting employee
 * id and a caller-supplied delegate that creates the approval and yields a Result of int.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Applications.ApprovalHandoff;

public interface IApplicationApprovalHandoffGate
{
    Task<Result<ApplicationApprovalHandoffResult>> ExecuteCreateOrLinkAsync(
        CreateApprovalFromApplicationCommand command,
        int actorEmployeeId,
        Func<CancellationToken, Task<Result<int>>> createApprovalAsync,
        CancellationToken cancellationToken = default);
}
