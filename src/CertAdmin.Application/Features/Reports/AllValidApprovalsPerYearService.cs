namespace CertAdmin.Application.Features.Reports;

/// <summary>The number of valid approvals per type and group, year by year.</summary>
public sealed class AllValidApprovalsPerYearService(IApprovalYearReportQuery query)
{
    public Task<AllValidApprovalsPerYearResponse> GetAllValidApprovalsPerYearAsync(
        int? endYear, int? numberOfYears, CancellationToken cancellationToken) =>
        query.GetAllValidApprovalsCountPerYear(cancellationToken, endYear, numberOfYears ?? 12);
}
