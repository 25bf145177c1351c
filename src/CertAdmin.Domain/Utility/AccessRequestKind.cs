/*
 * Only Granted (value 1) is defined, so a default zero value names no kind.
 */
namespace CertAdmin.Domain.Utility;

public enum AccessRequestKind
{
    Granted = 1
}
