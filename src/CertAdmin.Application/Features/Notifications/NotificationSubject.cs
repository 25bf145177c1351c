/*
 * Puts an approval number into a subject by ordinal replacement of every literal "{0}".
 */
using System;

namespace CertAdmin.Application.Features.Notifications;

internal static class NotificationSubject
{
    public static string Format(string subject, string approvalNumber) =>
        subject.Replace("{0}", approvalNumber, StringComparison.Ordinal);
}
