/*
 * Two outbox writers for checklist mail, each gated by the global Enable switch and by its own
 * template's switch. The notification sender only enqueues and leaves saving to its caller, so its
 * e-mails join the caller's transaction. The reminder service enqueues and then saves itself. Both
 * use an empty subject and template id when those are unset.
 */
using CertAdmin.Application.Common.Outbox;
using CertAdmin.Application.Email;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.RevisionChecklists;

/// <summary>
/// Stages the checklist-message notification e-mails in the outbox, one per recipient, with the
/// revision-checklist template. Nothing is staged while revision checklist mail is switched off.
/// </summary>
public sealed class RevisionChecklistNotificationEmailSender(IOptions<RevisionChecklistMailOptions> options)
{
    /// <summary>Enqueues the e-mails; the caller saves the outbox. Gives how many were enqueued.</summary>
    public int StageForDelivery(IReadOnlyList<RevisionChecklistNotificationEmail> emails, IOutboxWriter outboxWriter)
    {
        var mail = options.Value;
        // When either switch is off, nothing is enqueued and 0 is returned.
        if (!mail.Enable || !mail.Template.Enable)
        {
            return 0;
        }

        var staged = 0;
        // Recipients with a blank address are skipped and not counted. For example, three e-mails
        // with one blank address give 2.
        foreach (var email in emails.Where(email => !string.IsNullOrWhiteSpace(email.Email)))
        {
            outboxWriter.EnqueueTemplateEmail(new OutboxTemplateEmailPayload(
                email.Email,
                email.Name,
                mail.Template.Subject ?? string.Empty,
                mail.Template.TemplateId ?? string.Empty,
                new Dictionary<string, string>
                {
                    ["name"] = email.Name,
                    ["approvalLabel"] = email.ApprovalLabel,
                    ["approvalName"] = email.ApprovalName,
                    ["actorDisplayName"] = email.ActorDisplayName,
                    ["noteSnippet"] = email.NoteSnippet
                },
                [],
                mail.SenderMail));
            staged++;
        }

        return staged;
    }
}

/// <summary>
/// E-mails each approval's holder about its checklist tasks that are due, one e-mail per approval with
/// its tasks, copied to the approval's copy recipients.
/// </summary>
public sealed class RevisionChecklistReminderService(
    IRevisionChecklistReminderRepository repository,
    IOutboxWriter outboxWriter,
    IOptions<RevisionChecklistMailOptions> options,
    TimeProvider timeProvider)
{
    /// <summary>
    /// Returns how many approvals were e-mailed and how many tasks those e-mails listed.
    /// </summary>
    public async Task<RevisionChecklistReminderResult> SendRemindersAsync(CancellationToken cancellationToken)
    {
        var mail = options.Value;
        if (!mail.Enable || !mail.ReminderTemplate.Enable)
        {
            return new RevisionChecklistReminderResult(0, 0);
        }

        // Today comes from the TimeProvider's local time. The repository chooses the candidate
        // tasks for that day.
        var today = DateOnly.FromDateTime(timeProvider.GetLocalNow().Date);
        // Grouping by approval id gives one e-mail per approval that lists all of its due tasks.
        var tasksByApproval = (await repository.GetReminderCandidatesAsync(today, cancellationToken))
            .GroupBy(task => task.Section.RevisionChecklist.ApprovalId)
            .ToDictionary(group => group.Key, group => group.ToList());
        // Returns early without saving the outbox.
        if (tasksByApproval.Count == 0)
        {
            return new RevisionChecklistReminderResult(0, 0);
        }

        var approvals = 0;
        var tasks = 0;
        foreach (var recipients in await repository.GetRecipientsAsync(tasksByApproval.Keys, cancellationToken))
        {
            // An approval is skipped when its holder has no e-mail address, or when its recipient
            // row has no matching due tasks.
            if (string.IsNullOrWhiteSpace(recipients.HolderEmail)
                || !tasksByApproval.TryGetValue(recipients.ApprovalId, out var dueTasks))
            {
                continue;
            }

            outboxWriter.EnqueueTemplateEmail(new OutboxTemplateEmailPayload(
                recipients.HolderEmail,
                recipients.HolderName,
                mail.ReminderTemplate.Subject ?? string.Empty,
                mail.ReminderTemplate.TemplateId ?? string.Empty,
                new Dictionary<string, string>
                {
                    ["name"] = recipients.HolderName,
                    ["approvalLabel"] = recipients.ApprovalLabel,
                    ["approvalName"] = recipients.ApprovalName,
                    ["tasks"] = string.Join("\n", dueTasks.Select(task => task.DueDate is DateTime due
                        ? $"{task.Description} ({due:dd.MM.yyyy})"
                        : task.Description))
                },
                recipients.CopyEmails,
                mail.SenderMail));
            approvals++;
            // Only mailed approvals add to the counts, so tasks of skipped approvals are not
            // counted.
            tasks += dueTasks.Count;
        }

        // The outbox is saved once after the loop, even when the loop enqueued nothing.
        await outboxWriter.SaveStagedAsync(cancellationToken);
        return new RevisionChecklistReminderResult(approvals, tasks);
    }
}
