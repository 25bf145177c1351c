/*
 * Declares approval diagnostics: one lookup whose id, code, number and type code are all nullable,
 * so callers can supply any combination of them, and a paged listing of one approval's
 * identifiers. That listing takes a required approval id, page and pageSize, and can be narrowed
 * by an optional type string and an optional number.
 */
using CertAdmin.Application.Features.Admin;

namespace CertAdmin.Application.Features.AdminDiagnostics;

public interface IApprovalDiagnosticsQuery
{
    Task<ApprovalDiagnosticsResultDto> GetApprovalDiagnosticsAsync(
        int? approvalId,
        string? approvalCode,
        string? approvalNumber,
        string? approvalTypeCode,
        CancellationToken cancellationToken = default);

    Task<ApprovalIdentifierPageDto> GetApprovalIdentifiersAsync(
        int approvalId,
        string? type,
        int page,
        int pageSize,
        string? number,
        CancellationToken cancellationToken = default);
}
