/*
 * Read-only contract for control fees: a list of approval fees, one control-fee aggregate, and the
 * projects that carry control fees.
 */
using CertAdmin.Application.Features.Projects;

namespace CertAdmin.Application.Features.ControlFees;

public interface IControlFeeQuery
{
    Task<List<ApprovalFeeDto>> GetApprovalFeesAsync(CancellationToken cancellationToken);
    Task<ControlFeeAggregateDto> GetControlFeeAggregateAsync(CancellationToken cancellationToken);
    Task<List<ProjectDto>> GetProjectsWithControlFeesAsync(CancellationToken cancellationToken);
}
