/*
 * Claims person approval numbers, either the next one for a discipline or a given string. Each
 * claim is tagged with its origin: backfill, person application, manual create or renumber.
 * TryClaimAsync returns only a boolean.
 */
namespace CertAdmin.Application.Features.PersonApprovals;

public enum PersonApprovalNumberClaimOrigin
{
    Backfill,
    PersonApplication,
    ManualCreate,
    Renumber
}

public interface IPersonApprovalNumberRegistry
{
    Task<PersonApprovalNumberCandidate> ClaimNextAsync(
        int approvalDisciplineId,
        PersonApprovalNumberClaimOrigin origin,
        CancellationToken cancellationToken = default);

    Task<bool> TryClaimAsync(
        string number,
        PersonApprovalNumberClaimOrigin origin,
        CancellationToken cancellationToken = default);
}
