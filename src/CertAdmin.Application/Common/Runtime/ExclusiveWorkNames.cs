/*
 * Holds three const work names for exclusive work; each string value is spelled exactly like its
 * member name.
 */
namespace CertAdmin.Application.Common.Runtime;

public static class ExclusiveWorkNames
{
    public const string OutboxDispatch = "OutboxDispatch";
    public const string ProductApprovalNotifications = "ProductApprovalNotifications";
    public const string PersonApprovalNotifications = "PersonApprovalNotifications";
}
