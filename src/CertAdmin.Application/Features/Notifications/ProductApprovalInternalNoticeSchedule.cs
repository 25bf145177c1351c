/*
 * Builds the internal revision notices, one per approval type, each pairing the type with its
 * internal revision template and a cutoff computed from a base date and that template's email
 * configuration.
 */
using CertAdmin.Application.Email;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Notifications;

public static class ProductApprovalInternalNoticeSchedule
{
    public static IReadOnlyList<ProductApprovalInternalNoticeDefinition> Build(
        DateTime baseDate,
        EmailTemplates templates)
    {
        // Exactly three definitions, always in this order; every call builds a new list and
        // recomputes each cutoff from baseDate.
        return
        [
            Definition(ApprovalTypeId.TechnicalDocumentation, ProductApprovalNotificationTemplate.TechnicalApprovalInternalRevision, baseDate, templates),
            Definition(ApprovalTypeId.ProductCertificate, ProductApprovalNotificationTemplate.ProductCertificateInternalRevision, baseDate, templates),
            Definition(ApprovalTypeId.CprCertificate, ProductApprovalNotificationTemplate.CprCertificateInternalRevision, baseDate, templates),
        ];
    }

    /// <summary>
    /// The same template picks the email config and also goes to Cutoff.
    /// </summary>
    private static ProductApprovalInternalNoticeDefinition Definition(
        ApprovalTypeId approvalTypeId,
        ProductApprovalNotificationTemplate template,
        DateTime baseDate,
        EmailTemplates templates) =>
        new(
            approvalTypeId,
            template,
            NotificationLeadTime.Cutoff(
                baseDate,
                ProductApprovalNotificationTemplateMapping.GetEmailConfig(
                    template,
                    templates),
                template));
}
