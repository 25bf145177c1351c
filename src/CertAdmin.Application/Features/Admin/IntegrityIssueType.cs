/*
 * Lists twelve kinds of data-integrity issue with implicit values counted from zero in declaration
 * order, so inserting or reordering members shifts the numeric value of every member that follows.
 */
namespace CertAdmin.Application.Features.Admin;

public enum IntegrityIssueType
{
    DuplicateNobbMasterRows,
    DuplicateNrfMasterRows,
    DuplicateGtinMasterRows,
    DuplicateNobbApprovalLinksByNumber,
    DuplicateNrfApprovalLinksByNumber,
    DuplicateGtinApprovalLinksByNumber,
    HolderContactNotLinkedToHolderCompany,
    ApprovalDuplicateSelfLink,
    ApprovalCoverageSelfLink,
    InactiveCompanyWithActiveHeldApprovals,
    ProjectWithInactiveProjectLeader,
    PersonMultipleWorkEmails
}
