/*
 * Contract for two pending reports, contract and renewal, each returned as a whole list with no
 * paging or filter parameters.
 */
namespace CertAdmin.Application.Features.Reports;

public interface IPendingReportsQuery
{
    Task<List<ContractPendingReportDto>> GetContractPendingReport(CancellationToken cancellationToken);
    Task<List<RenewalPendingReportDto>> GetRenewalPendingReport(CancellationToken cancellationToken);
}
