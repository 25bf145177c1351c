/*
 * Person lookup modes with explicit values: Id, which is zero and the default, or Email.
 */
namespace CertAdmin.Application.Features.Admin;

public enum DiagnosticsPersonLookupMode
{
    Id = 0,
    Email = 1
}
