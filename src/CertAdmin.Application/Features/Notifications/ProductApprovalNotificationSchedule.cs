using CertAdmin.Domain.Utility;

using CertAdmin.Application.Email;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>
/// One scheduled notification send: which approvals it reads, which template it sends, the
/// request-type send date, and whether a successful send refreshes the renewal-sent date.
/// </summary>
/// <param name="ApprovalTypeId">The approval type selecting the approvals fetched for this send.</param>
/// <param name="Template">The product-approval notification batch template.</param>
/// <param name="CutoffDate">The request-type send date compared against the approvals' deadline.</param>
/// <param name="UpdateRenewalSentDate">Whether a successful send refreshes the renewal-sent date.</param>
/// <param name="Segment">For product-certificate batches, the expiry segment the recipients are restricted to.</param>
/// <param name="CopyToRevisionOfficer">
/// Whether a successful batch also copies the revision officers. Defaults to <see langword="false"/>.
/// </param>
public sealed record ProductApprovalNotificationBatchDefinition(
    ApprovalTypeId ApprovalTypeId,
    ProductApprovalNotificationTemplate Template,
    DateTime CutoffDate,
    bool UpdateRenewalSentDate,
    ProductCertificateSegment? Segment = null,
    bool CopyToRevisionOfficer = false)
{
    /// <summary>Gets the email template bound to this send.</summary>
    /// <param name="templates">The email templates used by the current environment.</param>
    /// <returns>The typed email template for this batch.</returns>
    public EmailConfig GetEmailConfig(EmailTemplates templates) =>
        Template.GetEmailConfig(templates);
}

/// <summary>
/// Builds the scheduled product-approval notification batch definitions.
/// </summary>
public static class ProductApprovalNotificationSchedule
{
    /// <summary>Builds the scheduled batch definitions for the supplied base date and templates.</summary>
    /// <param name="baseDate">The date from which the send dates are computed.</param>
    /// <param name="templates">The email templates carrying the lead-times and connection names.</param>
    /// <returns>The scheduled product-approval notification batches.</returns>
    public static IReadOnlyList<ProductApprovalNotificationBatchDefinition> Build(DateTime baseDate, EmailTemplates templates) =>
    [
        new(ApprovalTypeId.TechnicalApproval, ProductApprovalNotificationTemplate.TechnicalApprovalToday,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.TechnicalApprovalToday), UpdateRenewalSentDate: false, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.TechnicalApproval, ProductApprovalNotificationTemplate.TechnicalApprovalReminder,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.TechnicalApprovalReminder), UpdateRenewalSentDate: false, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.TechnicalApproval, ProductApprovalNotificationTemplate.TechnicalApprovalNineMonths,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.TechnicalApprovalNineMonths), UpdateRenewalSentDate: true),

        new(ApprovalTypeId.ProductCertificate, ProductApprovalNotificationTemplate.ProductCertificateSanitaryRenewal,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.ProductCertificateSanitaryRenewal), UpdateRenewalSentDate: true,
            Segment: ProductCertificateSegment.Sanitary),
        new(ApprovalTypeId.ProductCertificate, ProductApprovalNotificationTemplate.ProductCertificateSanitaryToday,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.ProductCertificateSanitaryToday), UpdateRenewalSentDate: false,
            Segment: ProductCertificateSegment.Sanitary, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.ProductCertificate, ProductApprovalNotificationTemplate.ProductCertificateOtherRenewal,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.ProductCertificateOtherRenewal), UpdateRenewalSentDate: true,
            Segment: ProductCertificateSegment.Other, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.ProductCertificate, ProductApprovalNotificationTemplate.ProductCertificateOtherToday,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.ProductCertificateOtherToday), UpdateRenewalSentDate: false,
            Segment: ProductCertificateSegment.Other, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.ProductCertificate, ProductApprovalNotificationTemplate.ProductCertificateLadderRenewal,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.ProductCertificateLadderRenewal), UpdateRenewalSentDate: true,
            Segment: ProductCertificateSegment.LadderScaffold, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.ProductCertificate, ProductApprovalNotificationTemplate.ProductCertificateLadderReminder,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.ProductCertificateLadderReminder), UpdateRenewalSentDate: false,
            Segment: ProductCertificateSegment.LadderScaffold, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.ProductCertificate, ProductApprovalNotificationTemplate.ProductCertificateLadderToday,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.ProductCertificateLadderToday), UpdateRenewalSentDate: false,
            Segment: ProductCertificateSegment.LadderScaffold, CopyToRevisionOfficer: true),

        new(ApprovalTypeId.EnvironmentCertificate, ProductApprovalNotificationTemplate.EnvironmentCertificate,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.EnvironmentCertificate), UpdateRenewalSentDate: true),
        new(ApprovalTypeId.EnvironmentCertificate, ProductApprovalNotificationTemplate.EnvironmentCertificateToday,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.EnvironmentCertificateToday), UpdateRenewalSentDate: false, CopyToRevisionOfficer: true),

        new(ApprovalTypeId.CprCertificate, ProductApprovalNotificationTemplate.CprCertificate,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.CprCertificate), UpdateRenewalSentDate: true, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.CprCertificate, ProductApprovalNotificationTemplate.CprCertificateReminder,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.CprCertificateReminder), UpdateRenewalSentDate: false, CopyToRevisionOfficer: true),
        new(ApprovalTypeId.CprCertificate, ProductApprovalNotificationTemplate.CprCertificateToday,
            CutoffOf(baseDate, templates, ProductApprovalNotificationTemplate.CprCertificateToday), UpdateRenewalSentDate: false, CopyToRevisionOfficer: true),
    ];

    /// <summary>
    /// Each template is resolved to its own EmailConfig, so the Today, Reminder and Renewal batches
    /// of one approval type share baseDate but get different cutoffs. GetEmailConfig throws
    /// InvalidOperationException for a template it does not map. Build calls this for every row
    /// when the list is built, so one unmapped template fails the whole schedule, not just one
    /// batch. In the table above, only the renewal-style rows refresh the renewal-sent date:
    /// TechnicalApprovalNineMonths, the three product-certificate Renewal rows,
    /// EnvironmentCertificate and CprCertificate. Today and Reminder rows never do. Revision
    /// officers are copied on every row except TechnicalApprovalNineMonths,
    /// ProductCertificateSanitaryRenewal and EnvironmentCertificate. Only product-certificate rows
    /// carry a Segment, so batches for the other approval types keep all fetched approvals.
    /// </summary>
    private static DateTime CutoffOf(DateTime baseDate, EmailTemplates templates, ProductApprovalNotificationTemplate template) =>
        NotificationLeadTime.Cutoff(baseDate, template.GetEmailConfig(templates), template);
}
