/*
 * Declares identifier diagnostics for a required number string, with the type passed as a nullable
 * string rather than as the DiagnosticsIdentifierType enum.
 */
using CertAdmin.Application.Features.Admin;

namespace CertAdmin.Application.Features.AdminDiagnostics;

public interface IIdentifierDiagnosticsQuery
{
    Task<IdentifierDiagnosticsResultDto> GetIdentifierDiagnosticsAsync(
        string number,
        string? type,
        CancellationToken cancellationToken = default);
}
