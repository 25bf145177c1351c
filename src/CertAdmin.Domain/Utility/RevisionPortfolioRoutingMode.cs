/*
 * ProductApproval holds this as non-nullable, so an unset value is 0, which names no mode.
 */
namespace CertAdmin.Domain.Utility;

public enum RevisionPortfolioRoutingMode
{
    Automatic = 1,
    HeadOfResearch = 2,
    DirectAssignees = 3,
    Excluded = 4
}
