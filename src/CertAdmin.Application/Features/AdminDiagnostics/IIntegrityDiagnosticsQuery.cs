/*
 * Declares integrity diagnostics at three levels: an overall summary, per-issue summaries
 * evaluated against a caller-supplied time, and a page of issues.
 */
using CertAdmin.Application.Features.Admin;

namespace CertAdmin.Application.Features.AdminDiagnostics;

public interface IIntegrityDiagnosticsQuery
{
    Task<IntegrityDiagnosticsSummaryDto> GetIntegritySummaryAsync(
        CancellationToken cancellationToken = default);

    Task<List<IntegrityIssueSummaryDto>> GetIntegrityIssueSummariesAsync(
        DateTime now,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// issueType is a plain string rather than IntegrityIssueType, and the number, approval,
    /// company and person filters are all optional.
    /// </summary>
    Task<IntegrityIssuePageDto> GetIntegrityIssuesAsync(
        string issueType,
        int page,
        int pageSize,
        string? number,
        int? approvalId,
        int? companyId,
        int? personId,
        CancellationToken cancellationToken = default);
}
