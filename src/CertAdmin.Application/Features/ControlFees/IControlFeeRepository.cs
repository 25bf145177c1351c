/*
 * Write contract for control fees: approval fees are created or updated and returned as DTOs. A
 * fee increase takes two calls. GetProjectsEligibleForFeeIncreaseAsync returns domain Project
 * entities, and that list fits SaveFeeIncreaseAsync's project parameter.
 */
using CertAdmin.Application.Features.Projects;
using CertAdmin.Domain.Model;

namespace CertAdmin.Application.Features.ControlFees;

public interface IControlFeeRepository
{
    Task<ApprovalFeeDto> CreateApprovalFeeAsync(
        ApprovalFeeCreateUpdateDto approvalFee,
        CancellationToken cancellationToken);

    Task<ApprovalFeeDto> UpdateApprovalFeeAsync(
        int id,
        ApprovalFeeCreateUpdateDto approvalFee,
        CancellationToken cancellationToken);

    Task<List<Project>> GetProjectsEligibleForFeeIncreaseAsync(CancellationToken cancellationToken);

    /// <summary>
    /// The percentage is an int, so a fractional increase such as 2.5 cannot be passed. The saved
    /// projects come back as DTOs, not entities.
    /// </summary>
    Task<List<ProjectDto>> SaveFeeIncreaseAsync(
        IReadOnlyCollection<Project> projects,
        IReadOnlyCollection<HistoricalControlFeeDto> historicalControlFees,
        int percentage,
        CancellationToken cancellationToken);
}
