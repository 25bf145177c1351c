/*
 * Approval lookup modes with explicit values; Id is zero and therefore the default.
 */
namespace CertAdmin.Application.Features.Admin;

public enum DiagnosticsApprovalLookupMode
{
    Id = 0,
    Code = 1,
    Number = 2
}
