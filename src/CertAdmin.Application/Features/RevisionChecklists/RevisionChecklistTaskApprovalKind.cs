/*
 * Task approval kinds; numbering starts at 1, so the enum default of 0 matches neither member.
 */
namespace CertAdmin.Application.Features.RevisionChecklists;

public enum RevisionChecklistTaskApprovalKind
{
    ProjectLeader = 1,
    QualityAssurer = 2
}
