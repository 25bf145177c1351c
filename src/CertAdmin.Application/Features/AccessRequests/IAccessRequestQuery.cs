/*
 * Declares reads of access requests: a list that takes a nullable status filter, and a single
 * fetch by Guid that may return null.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.AccessRequests;

public interface IAccessRequestQuery
{
    Task<AccessRequestListResultDto> ListAsync(AccessRequestStatus? status, CancellationToken cancellationToken = default);

    Task<AccessRequestDto?> GetAsync(Guid id, CancellationToken cancellationToken = default);
}
