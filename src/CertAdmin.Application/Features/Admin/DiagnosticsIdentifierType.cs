/*
 * Identifier types for diagnostics with explicit values; All is zero, so an unset value equals
 * All.
 */
namespace CertAdmin.Application.Features.Admin;

public enum DiagnosticsIdentifierType
{
    All = 0,
    Nobb = 1,
    Nrf = 2,
    Gtin = 3
}
