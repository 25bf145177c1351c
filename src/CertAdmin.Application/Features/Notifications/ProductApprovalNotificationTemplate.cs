/*
 * Names the product-approval notification templates. They cover technical approvals, product
 * certificates split into sanitary, ladder and other, and environment and Cpr certificates, with
 * variants such as today, reminder, renewal and nine months, plus three internal-revision
 * templates. Values follow declaration order.
 */
namespace CertAdmin.Application.Features.Notifications;

public enum ProductApprovalNotificationTemplate
{
    TechnicalApprovalToday,
    TechnicalApprovalReminder,
    TechnicalApprovalNineMonths,
    ProductCertificateSanitaryRenewal,
    ProductCertificateOtherRenewal,
    ProductCertificateLadderRenewal,
    ProductCertificateLadderReminder,
    ProductCertificateSanitaryToday,
    ProductCertificateLadderToday,
    ProductCertificateOtherToday,
    EnvironmentCertificate,
    EnvironmentCertificateToday,
    CprCertificate,
    CprCertificateReminder,
    CprCertificateToday,
    TechnicalApprovalInternalRevision,
    ProductCertificateInternalRevision,
    CprCertificateInternalRevision
}
