/*
 * Yearly counts of valid approvals. One call counts a single approval type (default "TG") and the
 * other counts all types. Both default to 12 years ending at a nullable endYear.
 */
using CertAdmin.Application.Common.Contracts;

namespace CertAdmin.Application.Features.Reports;

public interface IApprovalYearReportQuery
{
    Task<ValidApprovalsPerYearResponse> GetValidApprovalsCountPerYear(CancellationToken cancellationToken,
        int? endYear = null,
        int? numberOfYears = 12,
        string approvalType = "TG");

    Task<AllValidApprovalsPerYearResponse> GetAllValidApprovalsCountPerYear(CancellationToken cancellationToken,
        int? endYear = null,
        int? numberOfYears = 12);
}
