/*
 * Three product certificate segments, numbered 0 to 2 in declaration order.
 */
namespace CertAdmin.Application.Features.Notifications;

public enum ProductCertificateSegment
{
    Sanitary,
    LadderScaffold,
    Other
}
