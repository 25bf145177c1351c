/*
 * Declares reference checks for the application workflow. They test whether a company exists, run
 * the IsActiveSic check on an employee, read a nullable approval reference and list eligible
 * research leaders.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

public interface IApplicationWorkflowReferenceQuery
{
    Task<bool> CompanyExistsAsync(
        int companyId,
        CancellationToken cancellationToken);

    Task<bool> IsActiveSicAsync(
        int employeeId,
        CancellationToken cancellationToken);

    Task<ApplicationApprovalReference?> GetApprovalAsync(
        int approvalId,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<EligibleApplicationResearchLeader>> ResearchLeadersAsync(
        CancellationToken cancellationToken);
}
