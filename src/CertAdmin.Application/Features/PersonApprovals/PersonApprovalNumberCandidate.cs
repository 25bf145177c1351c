/*
 * Pairs a status with a number, which defaults to null.
 */
namespace CertAdmin.Application.Features.PersonApprovals;

public sealed record PersonApprovalNumberCandidate(
    PersonApprovalNumberCandidateStatus Status,
    string? Number = null);
