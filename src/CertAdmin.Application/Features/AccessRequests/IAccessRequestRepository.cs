/*
 * Declares decision operations on access requests keyed by Guid. Approve and reject each take the
 * deciding employee id, a decision time and a note, and return a nullable decision or rejection
 * object. Reopen instead returns a Result-wrapped dto, so its outcome is reported through the
 * Result rather than through null.
 */
using CertAdmin.Domain.Model;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.AccessRequests;

public interface IAccessRequestRepository
{
    Task<AccessRequestDecision?> ApproveAsync(
        Guid id,
        int decidedByEmployeeId,
        DateTime decidedAt,
        string decisionNote,
        CancellationToken cancellationToken = default);

    Task<AccessRequestRejection?> RejectAsync(
        Guid id,
        int decidedByEmployeeId,
        DateTime decidedAt,
        string decisionNote,
        CancellationToken cancellationToken = default);

    Task<Result<AccessRequestDto>> ReopenAsync(Guid id, CancellationToken cancellationToken = default);
}
