/*
 * Sends email notifications for holder checklist messages that have not been notified yet, looking
 * back a given number of days from the current UTC time. NotifyAsync asks the repository for
 * candidate messages and has the repository stage notification emails for each one. It then hands
 * those emails to the email sender to queue in the outbox, and saves the outbox after each
 * message. Messages with no recipients are logged and skipped, and the method returns how many
 * messages had emails staged.
 */
namespace CertAdmin.Application.Features.RevisionChecklists;

using Microsoft.Extensions.Logging;
using CertAdmin.Application.Common.Outbox;

public sealed partial class HolderChecklistMessageNotificationService
{
    private readonly IHolderChecklistMessageNotificationRepository _repository;
    private readonly RevisionChecklistNotificationEmailSender _emailSender;
    private readonly IOutboxWriter _outboxWriter;
    private readonly TimeProvider _timeProvider;
    private readonly ILogger<HolderChecklistMessageNotificationService> _logger;

    public HolderChecklistMessageNotificationService(
        IHolderChecklistMessageNotificationRepository repository,
        RevisionChecklistNotificationEmailSender emailSender,
        IOutboxWriter outboxWriter,
        TimeProvider timeProvider,
        ILogger<HolderChecklistMessageNotificationService> logger)
    {
        _repository = repository;
        _emailSender = emailSender;
        _outboxWriter = outboxWriter;
        _timeProvider = timeProvider;
        _logger = logger;
    }

    public async Task<int> NotifyAsync(
        int lookbackDays,
        CancellationToken cancellationToken = default)
    {
        // This is the cutoff passed to the repository: with lookbackDays of 7 it is seven days
        // before the current UTC time.
        var queuedAt = _timeProvider.GetUtcNow().UtcDateTime.AddDays(-lookbackDays);
        var messages = await _repository.GetUnnotifiedHolderMessagesAsync(
            queuedAt,
            cancellationToken);
        // When nothing is found the method returns 0 without writing the summary log.
        if (messages.Count == 0)
        {
            return 0;
        }

        var notified = 0;
        var stagedEmails = 0;
        foreach (var message in messages)
        {
            var emails = await _repository.StageHolderMessageNotificationsAsync(
                message,
                cancellationToken);
            // A message with no staged emails is not counted, and nothing is saved to the outbox
            // for it.
            if (emails.Count == 0)
            {
                LogNoRecipients(_logger, message.MessageId, message.ApprovalId);
                continue;
            }

            stagedEmails += _emailSender.StageForDelivery(
                emails,
                _outboxWriter);
            // Saving once per message persists each message's staged emails before the next
            // message is processed.
            await _outboxWriter.SaveStagedAsync(cancellationToken);
            notified++;
        }

        // Notified can be lower than found when messages were skipped for lacking recipients.
        LogNotifiedHolderMessages(_logger, notified, messages.Count, stagedEmails);
        return notified;
    }

    [LoggerMessage(
        EventId = 4060,
        Level = LogLevel.Information,
        Message = "Notified {Notified} of {Found} holder checklist messages, staging {StagedEmails} emails")]
    private static partial void LogNotifiedHolderMessages(
        ILogger logger,
        int notified,
        int found,
        int stagedEmails);

    [LoggerMessage(
        EventId = 4061,
        Level = LogLevel.Warning,
        Message = "Holder checklist message {MessageId} on approval {ApprovalId} has no one to notify. Retrying while it stays inside the lookback window.")]
    private static partial void LogNoRecipients(
        ILogger logger,
        int messageId,
        int approvalId);
}

public sealed record HolderChecklistMessage(
    int MessageId,
    int ApprovalId,
    string AuthorEmail);
