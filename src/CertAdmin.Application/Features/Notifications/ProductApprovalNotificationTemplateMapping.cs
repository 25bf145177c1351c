using CertAdmin.Application.Email;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>
/// Resolves the scheduled product-approval notification batch templates to email template configs.
/// </summary>
/// <remarks>
/// The exhaustive switch mirrors the names of <see cref="EmailTemplates"/> properties; adding a template
/// requires handling the new value here.
/// </remarks>
public static class ProductApprovalNotificationTemplateMapping
{
    /// <summary>
    /// Gets the email template bound to a product-approval notification batch template value.
    /// </summary>
    /// <param name="template">The product-approval notification batch template.</param>
    /// <param name="templates">The email templates used by the current environment.</param>
    /// <returns>The typed email template for the supplied batch template.</returns>
    public static EmailConfig GetEmailConfig(this ProductApprovalNotificationTemplate template, EmailTemplates templates) =>
        template switch
        {
            ProductApprovalNotificationTemplate.TechnicalApprovalToday => templates.TechnicalApprovalToday,
            ProductApprovalNotificationTemplate.TechnicalApprovalReminder => templates.TechnicalApprovalReminder,
            ProductApprovalNotificationTemplate.TechnicalApprovalNineMonths => templates.TechnicalApprovalNineMonths,
            ProductApprovalNotificationTemplate.ProductCertificateSanitaryRenewal => templates.ProductCertificateSanitaryRenewal,
            ProductApprovalNotificationTemplate.ProductCertificateOtherRenewal => templates.ProductCertificateOtherRenewal,
            ProductApprovalNotificationTemplate.ProductCertificateLadderRenewal => templates.ProductCertificateLadderRenewal,
            ProductApprovalNotificationTemplate.ProductCertificateLadderReminder => templates.ProductCertificateLadderReminder,
            ProductApprovalNotificationTemplate.ProductCertificateSanitaryToday => templates.ProductCertificateSanitaryToday,
            ProductApprovalNotificationTemplate.ProductCertificateLadderToday => templates.ProductCertificateLadderToday,
            ProductApprovalNotificationTemplate.ProductCertificateOtherToday => templates.ProductCertificateOtherToday,
            ProductApprovalNotificationTemplate.EnvironmentCertificate => templates.EnvironmentCertificate,
            ProductApprovalNotificationTemplate.EnvironmentCertificateToday => templates.EnvironmentCertificateToday,
            ProductApprovalNotificationTemplate.CprCertificate => templates.CprCertificate,
            ProductApprovalNotificationTemplate.CprCertificateReminder => templates.CprCertificateReminder,
            ProductApprovalNotificationTemplate.CprCertificateToday => templates.CprCertificateToday,
            ProductApprovalNotificationTemplate.TechnicalApprovalInternalRevision => templates.TechnicalApprovalInternalRevision,
            ProductApprovalNotificationTemplate.ProductCertificateInternalRevision => templates.ProductCertificateInternalRevision,
            ProductApprovalNotificationTemplate.CprCertificateInternalRevision => templates.CprCertificateInternalRevision,
            _ => throw new InvalidOperationException($"Unknown product approval notification template value '{template}'.")
        };
}
