/*
 * Returns the control costs report as a ControlCostsResponse and takes only a cancellation token.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Reports;

public interface IControlCostsReportQuery
{
    Task<ControlCostsResponse> GetControlCosts(CancellationToken cancellationToken);
}
