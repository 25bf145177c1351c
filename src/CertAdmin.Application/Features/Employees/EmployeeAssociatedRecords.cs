/*
 * Carries per-category counts of records that still point at an employee. The deletion policy
 * reads them to decide whether deletion is blocked.
 */
namespace CertAdmin.Application.Features.Employees;

public class EmployeeAssociatedRecords
{
    public int ManagerForProjectCount { get; set; }
    public int ManagerForControlProjectCount { get; set; }
    public int ManagerForApprovalCount { get; set; }
    public int ManagerForProductCount { get; set; }
    public int OfficerForFollowUpCount { get; set; }
    public int OfficerForApprovalCount { get; set; }
    public int ResearchManageForEmployeeCount { get; set; }

    /// <summary>
    /// True as soon as any single count is positive. For example, one follow-up officer reference
    /// with every other count zero still blocks deletion.
    /// </summary>
    public bool HasAnyAssociatedRecords =>
        ManagerForProjectCount > 0 ||
        ManagerForControlProjectCount > 0 ||
        ManagerForApprovalCount > 0 ||
        ManagerForProductCount > 0 ||
        OfficerForFollowUpCount > 0 ||
        OfficerForApprovalCount > 0 ||
        ResearchManageForEmployeeCount > 0;
}
