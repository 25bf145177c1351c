/*
 * Sends scheduled approval mails for products and persons, and test mails on request. Both
 * scheduled services first take an exclusive work claim, held until the method returns, and send
 * nothing without it. Each then walks the configured templates, skipping any that are disabled or
 * have no resolvable template, and counts only sends whose outcome is Sent. Each mail's subject is
 * formatted with an approval number, and its template data holds the recipient name and that
 * number. Test mails use a fixed number and pass true as the send call's flag, while scheduled
 * sends pass false.
 */
using CertAdmin.Application.Common.Runtime;
using CertAdmin.Application.Email;
using CertAdmin.Application.Features.PersonApprovals;
using CertAdmin.Application.Features.ProductApprovals;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>
/// The scheduled product-approval mails: for each enabled batch of the schedule, the holder contact of each
/// approval expiring on the batch's date (in the batch's segment) gets the batch's mail, copied to the
/// special recipients of the approval type and, where the batch says so, the control project's manager;
/// batches that say so record the renewal-sent date. Then the internal revision notices. Runs on one
/// instance at a time.
/// </summary>
public sealed class ProductApprovalNotificationProcessingService(
    IExclusiveWorkClaim workClaim,
    IProductApprovalNotificationCandidateQuery candidateQuery,
    IControlProjectManagerEmailQuery managerEmailQuery,
    IProductApprovalNotificationStateWriter stateWriter,
    NotificationEmailTemplateResolver templateResolver,
    IEmailService emailService,
    IOptions<CertificateMailOptions> options,
    TimeProvider timeProvider)
{
    /// <summary>Sends the due mails; gives how many were sent (0 when another instance holds the run).</summary>
    public async Task<int> ProcessAsync(CancellationToken cancellationToken)
    {
        // await using disposes the claim when the method ends, on return or exception; a null
        // claim means another holder has the work, and the run reports zero.
        await using var claim = await workClaim.TryClaimAsync(ExclusiveWorkNames.ProductApprovalNotifications, cancellationToken);
        if (claim is null)
        {
            return 0;
        }

        var mail = options.Value;
        // Local time is used: the schedule takes only the date, while the full timestamp is what
        // gets written as the renewal-sent date.
        var now = timeProvider.GetLocalNow().DateTime;
        var sent = 0;
        foreach (var batch in ProductApprovalNotificationSchedule.Build(now.Date, mail.Templates))
        {
            var config = batch.GetEmailConfig(mail.Templates);
            // A batch is skipped when its config is missing or disabled or no template resolves;
            // because || short-circuits, the resolver is only asked for enabled configs.
            if (config is not { Enable: true }
                || await templateResolver.ResolveAsync(batch.Template.ToString(), config.Subject, config.TemplateId, cancellationToken) is not { } template)
            {
                continue;
            }

            // Candidates expiring by the batch's cutoff for its approval type are narrowed to the
            // batch's segment using the product group schedules.
            var approvals = ProductCertificateSegments.InSegment(
                await candidateQuery.GetExpired(batch.CutoffDate, batch.ApprovalTypeId, cancellationToken),
                batch.Segment,
                mail.ProductGroupSchedules);
            // Manager addresses are fetched once per batch for the distinct control projects, with
            // project-less approvals dropped by OfType<int>. When the batch copies no manager the
            // map stays empty, so the lookup below finds nothing.
            var managerEmails = batch.CopyToRevisionOfficer
                ? await managerEmailQuery.GetByProjectIdsAsync(
                    approvals.Select(approval => approval.ControlProjectId).OfType<int>().Distinct().ToList(), cancellationToken)
                : [];
            // Special recipients are kept when their ApprovalTypes contain the batch's approval
            // type in its ToString form, compared ignoring case.
            var specialRecipients = mail.CcRecipients.SpecialRecipients
                .Where(recipient => recipient.ApprovalTypes.Contains(batch.ApprovalTypeId.ToString(), StringComparer.OrdinalIgnoreCase))
                .Select(recipient => recipient.Email)
                .ToList();

            var sentIds = new List<int>();
            foreach (var approval in approvals)
            {
                // Approvals whose holder contact or its email is missing or blank are skipped and
                // never counted.
                if (string.IsNullOrWhiteSpace(approval.HolderContact?.Email))
                {
                    continue;
                }

                // Each approval gets a fresh list, so one holder's manager isn't carried into the
                // next approval's copies.
                List<string> copies = [.. specialRecipients];
                if (approval.ControlProjectId is int projectId && managerEmails.TryGetValue(projectId, out var managerEmail))
                {
                    copies.Add(managerEmail);
                }

                // Only a Sent outcome records the id; any other outcome leaves the approval out of
                // both the renewal-date update and the count.
                if (await SendAsync(emailService.SendTemplateMailAsync, approval.HolderContact.Email, approval.HolderContact.Name, template, approval, copies, cancellationToken))
                {
                    sentIds.Add(approval.Id);
                }
            }

            // The renewal-sent date is written once per batch for all sent approvals, with the
            // same timestamp, and not at all when nothing went out.
            if (batch.UpdateRenewalSentDate && sentIds.Count > 0)
            {
                await stateWriter.SetRenewalSentDatesAsync(sentIds, now, cancellationToken);
            }

            sent += sentIds.Count;
        }

        foreach (var notice in ProductApprovalInternalNoticeSchedule.Build(now.Date, mail.Templates))
        {
            var config = notice.Template.GetEmailConfig(mail.Templates);
            // An internal notice needs an enabled config, a recipient list keyed by the template's
            // name, and a resolved template.
            if (config is not { Enable: true }
                || !mail.InternalNoticeRecipients.TryGetValue(notice.Template.ToString(), out var recipients)
                || await templateResolver.ResolveAsync(notice.Template.ToString(), config.Subject, config.TemplateId, cancellationToken) is not { } template)
            {
                continue;
            }

            foreach (var approval in await candidateQuery.GetUnderRevisionExpiring(notice.CutoffDate, notice.ApprovalTypeId, cancellationToken))
            {
                // Recipients are split on ';' and ',', trimmed, with blanks dropped; "one; two,"
                // gives two recipients, so each approval adds up to two to the count.
                foreach (var recipient in recipients.Split([';', ','], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    // The recipient's address doubles as the display name, and the notice gets no
                    // copies.
                    sent += await SendAsync(emailService.SendTemplateMailAsync, recipient, recipient, template, approval, [], cancellationToken) ? 1 : 0;
                }
            }
        }

        return sent;
    }

    /// <summary>
    /// Shared with the person service, which passes its own mail service's send method as the
    /// delegate.
    /// </summary>
    internal static async Task<bool> SendAsync(
        Func<string, string, EmailTemplateMessageOptions, bool, CancellationToken, Task<MailSendOutcome>> send,
        string toMail,
        string? toName,
        EmailTemplateMessageOptions template,
        Common.Contracts.ApprovalDto approval,
        IReadOnlyList<string> copies,
        CancellationToken cancellationToken)
    {
        // A missing approval number or name is replaced before it goes into the subject and the
        // template data.
        var message = new EmailTemplateMessageOptions(NotificationSubject.Format(template.Subject, approval.Number ?? string.Empty), template.TemplateId)
        {
            Data = new Dictionary<string, string> { ["name"] = toName ?? string.Empty, ["approvalNumber"] = approval.Number ?? string.Empty },
            CcMails = copies
        };
        // The flag is false here, unlike the test mails; the method gives true only for a Sent
        // outcome, so other outcomes go uncounted.
        return await send(toMail, toName ?? string.Empty, message, false, cancellationToken) == MailSendOutcome.Sent;
    }
}

/// <summary>
/// The scheduled person-approval mails: for each enabled template (renewal reminder, expired, missing
/// invoice, midterm reporting), each certified person whose approval falls on today plus the template's
/// lead time gets the mail, copied to the special recipients. Runs on one instance at a time.
/// </summary>
public sealed class PersonApprovalNotificationProcessingService(
    IExclusiveWorkClaim workClaim,
    IPersonApprovalNotificationQuery notificationQuery,
    NotificationEmailTemplateResolver templateResolver,
    IPersonCertificateEmailService emailService,
    IOptions<PersonCertificateMailOptions> options,
    TimeProvider timeProvider)
{
    /// <summary>
    /// Compared with each catalog mail type to pick the missing-invoice query instead of the
    /// valid-to query.
    /// </summary>
    private const string MissingInvoiceNotification = "MissingInvoiceNotification";

    /// <summary>Sends the due mails; gives how many were sent (0 when another instance holds the run).</summary>
    public async Task<int> ProcessAsync(CancellationToken cancellationToken)
    {
        await using var claim = await workClaim.TryClaimAsync(ExclusiveWorkNames.PersonApprovalNotifications, cancellationToken);
        if (claim is null)
        {
            return 0;
        }

        var mail = options.Value;
        // Only the date counts; AddMonths below moves it by the lead time, clamping to the month's
        // last day when that day doesn't exist, and a null lead time means today.
        var today = timeProvider.GetLocalNow().Date;
        // One copy list serves every person mail, with no filter by approval type, unlike the
        // product batches.
        var copies = mail.CcRecipients.SpecialRecipients.Select(recipient => recipient.Email).ToList();
        var sent = 0;
        foreach (var mailType in ApprovalTestMailTypeCatalog.PersonMailTypes)
        {
            var config = ApprovalTestMailTypeCatalog.GetPersonEmailConfig(mailType, mail.Templates);
            if (config is not { Enable: true }
                || await templateResolver.ResolveAsync(mailType, config.Subject, config.TemplateId, cancellationToken) is not { } template)
            {
                continue;
            }

            var date = today.AddMonths(config.LeadTimeMonths ?? 0);
            var approvals = mailType == MissingInvoiceNotification
                ? await notificationQuery.GetPersonApprovalsWithMissingInvoiceAsync(date, null, cancellationToken)
                : await notificationQuery.GetPersonApprovalsByValidToDateAsync(date, null, cancellationToken);
            // People without an email are filtered out before sending, which is what the !
            // assertions below rely on.
            foreach (var approval in approvals.Where(approval => !string.IsNullOrWhiteSpace(approval.CertifiedPerson?.Email)))
            {
                sent += await ProductApprovalNotificationProcessingService.SendAsync(
                    emailService.SendTemplateMailAsync, approval.CertifiedPerson!.Email!, approval.CertifiedPerson.Name, template, approval, copies, cancellationToken) ? 1 : 0;
            }
        }

        return sent;
    }
}

/// <summary>
/// Sends a test mail of each chosen approval mail type (all when none is chosen) to one address.
/// </summary>
public sealed class ApprovalTestMailService(
    NotificationEmailTemplateResolver templateResolver,
    IEmailService emailService,
    IPersonCertificateEmailService personEmailService,
    IOptions<CertificateMailOptions> productOptions,
    IOptions<PersonCertificateMailOptions> personOptions)
{
    /// <summary>
    /// A fixed approval whose number fills the test subject and data.
    /// </summary>
    private static readonly Common.Contracts.ApprovalDto TestApproval = new() { Number = "TEST-0000" };

    /// <summary>Gives each sent type's outcome; types without a template are left out.</summary>
    public Task<Common.Results.Result<Dictionary<string, MailSendOutcome>>> SendProductTestMailsAsync(
        string toMail, IReadOnlyCollection<string>? mailTypes, CancellationToken cancellationToken) =>
        SendAsync(toMail, ApprovalTestMailTypeCatalog.ResolveProductMailTypes(mailTypes), mailType =>
        {
            // A type without config gives a null subject and template id, so the resolver can
            // still return an editor template or null.
            var config = ApprovalTestMailTypeCatalog.GetProductEmailConfig(mailType, productOptions.Value.Templates);
            return (config?.Subject, config?.TemplateId);
        }, emailService.SendTemplateMailAsync, cancellationToken);

    /// <summary>Gives each sent type's outcome; types without a template are left out.</summary>
    public Task<Common.Results.Result<Dictionary<string, MailSendOutcome>>> SendPersonTestMailsAsync(
        string toMail, IReadOnlyCollection<string>? mailTypes, CancellationToken cancellationToken) =>
        SendAsync(toMail, ApprovalTestMailTypeCatalog.ResolvePersonMailTypes(mailTypes), mailType =>
        {
            var config = ApprovalTestMailTypeCatalog.GetPersonEmailConfig(mailType, personOptions.Value.Templates);
            return (config?.Subject, config?.TemplateId);
        }, personEmailService.SendTemplateMailAsync, cancellationToken);

    private async Task<Common.Results.Result<Dictionary<string, MailSendOutcome>>> SendAsync(
        string toMail,
        ApprovalTestMailTypeSelection selection,
        Func<string, (string? Subject, string? TemplateId)> configured,
        Func<string, string, EmailTemplateMessageOptions, bool, CancellationToken, Task<MailSendOutcome>> send,
        CancellationToken cancellationToken)
    {
        // A blank address fails before the selection is checked; the address is trimmed only when
        // it is sent to.
        if (string.IsNullOrWhiteSpace(toMail))
        {
            return Common.Results.Result.ValidationFailed<Dictionary<string, MailSendOutcome>>("Oppgi en e-postadresse.");
        }

        if (!selection.IsValid)
        {
            // An invalid selection is expected to carry its error message, which becomes the
            // validation failure.
            return Common.Results.Result.ValidationFailed<Dictionary<string, MailSendOutcome>>(selection.ErrorMessage!);
        }

        var outcomes = new Dictionary<string, MailSendOutcome>();
        foreach (var mailType in selection.MailTypes)
        {
            var (subject, templateId) = configured(mailType);
            // Types without a resolvable template are left out of the dictionary instead of being
            // given an outcome.
            if (await templateResolver.ResolveAsync(mailType, subject, templateId, cancellationToken) is not { } template)
            {
                continue;
            }

            // The name in the template data is the address as given, untrimmed.
            var message = new EmailTemplateMessageOptions(NotificationSubject.Format(template.Subject, TestApproval.Number!), template.TemplateId)
            {
                Data = new Dictionary<string, string> { ["name"] = toMail, ["approvalNumber"] = TestApproval.Number! }
            };
            // The flag is true and no copies are added; the outcome, whatever it is, is recorded
            // under the mail type.
            outcomes[mailType] = await send(toMail.Trim(), toMail.Trim(), message, true, cancellationToken);
        }

        return Common.Results.Result.Success(outcomes);
    }
}
