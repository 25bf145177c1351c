using CertAdmin.Application.Email;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>
/// The expiry date a notification run looks for: the run's date plus the template's lead time in months
/// (none when the template has no lead time or no configuration).
/// </summary>
public static class NotificationLeadTime
{
    public static DateTime Cutoff(DateTime baseDate, EmailConfig? config, ProductApprovalNotificationTemplate template) =>
        baseDate.Date.AddMonths(config?.LeadTimeMonths ?? 0);
}

/// <summary>An internal revision notice: the approval type, its template and the expiry date it looks for.</summary>
public sealed record ProductApprovalInternalNoticeDefinition(
    ApprovalTypeId ApprovalTypeId,
    ProductApprovalNotificationTemplate Template,
    DateTime CutoffDate);
