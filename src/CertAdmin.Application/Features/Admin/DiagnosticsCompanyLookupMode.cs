/*
 * Company lookup modes with explicit values; Id is zero and therefore the default.
 */
namespace CertAdmin.Application.Features.Admin;

public enum DiagnosticsCompanyLookupMode
{
    Id = 0,
    OrgNumber = 1,
    CustomerNumber = 2
}
