/*
 * Reads the next person approval number candidate for a discipline. The status separates Available
 * from DisciplineMissing, MinimumMissing, InvalidRange and Exhausted.
 */
namespace CertAdmin.Application.Features.PersonApprovals;

public enum PersonApprovalNumberCandidateStatus
{
    Available,
    DisciplineMissing,
    MinimumMissing,
    InvalidRange,
    Exhausted
}

public interface IPersonApprovalNumberQuery
{
    Task<PersonApprovalNumberCandidate> GetNextNumberCandidateAsync(
        int approvalDisciplineId,
        CancellationToken cancellationToken);
}
