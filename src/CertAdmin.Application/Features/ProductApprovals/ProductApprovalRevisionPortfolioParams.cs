/*
 * Filter input for the portfolio query. The lists start empty rather than null, so they can be
 * read without null checks, and the nullable ids and Scope can be left unset.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalRevisionPortfolioParams
{
    public List<ApprovalTypeId> ApprovalTypeIds { get; set; } = [];
    public List<int> ProductGroupIds { get; set; } = [];
    public int? HeadOfResearchId { get; set; }
    public int? RevisionOfficerId { get; set; }
    public int? ControlProjectManagerId { get; set; }
    public bool AssignedToCurrentUser { get; set; }
    public bool IncludeSuppressed { get; set; }
    public RevisionPortfolioScope? Scope { get; set; }
}
