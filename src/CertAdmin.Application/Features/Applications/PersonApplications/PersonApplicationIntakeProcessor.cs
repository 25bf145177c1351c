/*
 * Runs person-application intake in two passes. The first pass pages through submissions that have
 * no person workflow, in submission order, starts a workflow for each, and flags for review those
 * already processed into an approval that is not a person certificate. The second pass runs only
 * when notifications are enabled with subtypes and recipients; it enqueues one templated email per
 * recipient for each pending notification and marks that notification sent. Both passes share
 * ProcessBatchesAsync, which commits each batch in its own transaction and clears tracking before
 * fetching the next.
 */
using CertAdmin.Application.Common.Outbox;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Domain.Model;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Applications.PersonApplications;

/// <summary>What one intake run did.</summary>
public sealed record PersonApplicationIntakeResult(int Initialized, int MigrationReviews, int Notified);

/// <summary>
/// Background intake of person applications: starts the workflow of each submission that has none, batch by
/// batch in submission order, then stages the notification of each new application of a notified subtype.
/// Each batch is committed in its own transaction and then let go of.
/// </summary>
public sealed class PersonApplicationIntakeProcessor(
    IPersonApplicationIntakeRepository repository,
    IUnitOfWork unitOfWork,
    IOutboxWriter outboxWriter,
    IOptions<PersonApplicationNotificationOptions> notificationOptions,
    TimeProvider timeProvider)
{
    /// <summary>
    /// BatchSize is both the page size and the stop signal: a page shorter than it ends a pass.
    /// </summary>
    public const int BatchSize = 100;

    public const string MigrationReviewReason =
        "Søknaden er behandlet til en godkjenning som ikke er et personsertifikat, og må gjennomgås.";

    public async Task<PersonApplicationIntakeResult> ProcessAsync(CancellationToken cancellationToken = default)
    {
        var initialized = 0;
        var migrationReviews = 0;
        // Each page is fetched after a cursor built from the last candidate's SubmittedAt and Id.
        await ProcessBatchesAsync(
            cursor => repository.FindUninitializedAsync(cursor, BatchSize, cancellationToken),
            candidate => new PersonApplicationIntakeCursor(candidate.SubmittedAt, candidate.Id),
            async (batch, token) =>
            {
                foreach (var candidate in batch)
                {
                    var submission = await repository.LoadForInitializationAsync(candidate.Id, token);
                    // The submission is reloaded inside the transaction and skipped if it is gone
                    // or already has a workflow; skipped submissions are not counted.
                    if (submission is null || submission.PersonWorkflow is not null)
                    {
                        continue;
                    }

                    // Example: processed to approval 12, which is a person certificate, so the
                    // workflow starts linked to 12 with no review. If approval 12 is not a person
                    // certificate, the workflow starts unlinked and carries MigrationReviewReason.
                    // With no processed approval, there is neither a link nor a review.
                    var processedApprovalId = submission.ProcessedApprovalId;
                    var isPersonCertificate = processedApprovalId is int approvalId && await repository.IsPersonCertificateAsync(approvalId, token);
                    var reviewReason = processedApprovalId is not null && !isPersonCertificate ? MigrationReviewReason : null;
                    submission.PersonWorkflow = PersonApplicationWorkflow.Start(
                        timeProvider.GetUtcNow().UtcDateTime, isPersonCertificate ? processedApprovalId : null, reviewReason);
                    initialized++;
                    migrationReviews += reviewReason is null ? 0 : 1;
                }
            },
            cancellationToken);

        return new PersonApplicationIntakeResult(initialized, migrationReviews, await SendPendingNotificationsAsync(cancellationToken));
    }

    private async Task<int> SendPendingNotificationsAsync(CancellationToken cancellationToken)
    {
        var options = notificationOptions.Value;
        // If notifications are disabled, or there are no subtypes or no recipients, the pass is
        // skipped and zero is reported.
        if (!options.Template.Enable || options.Subtypes.Count == 0 || options.Recipients.Count == 0)
        {
            return 0;
        }

        var notified = 0;
        await ProcessBatchesAsync(
            cursor => repository.FindPendingNotificationsAsync(cursor, options.Subtypes, BatchSize, cancellationToken),
            notification => new PersonApplicationIntakeCursor(notification.SubmittedAt, notification.Id),
            async (batch, token) =>
            {
                foreach (var notification in batch)
                {
                    // Reloading and skipping already-sent workflows keeps a notification from
                    // being enqueued a second time.
                    var workflow = await repository.LoadPendingNotificationAsync(notification.Id, token);
                    if (workflow is null || workflow.NotificationSentAt is not null)
                    {
                        continue;
                    }

                    foreach (var recipient in options.Recipients)
                    {
                        // A missing subject or template id is sent as an empty string.
                        outboxWriter.EnqueueTemplateEmail(new OutboxTemplateEmailPayload(
                            recipient,
                            recipient,
                            options.Template.Subject ?? string.Empty,
                            options.Template.TemplateId ?? string.Empty,
                            new Dictionary<string, string>
                            {
                                ["submissionNumber"] = notification.SubmissionNumber,
                                ["applicationType"] = notification.PersonApprovalSubtype,
                                ["applicantName"] = notification.ApplicantName
                            },
                            [],
                            options.SenderMail));
                    }

                    workflow.MarkNotificationSent(timeProvider.GetUtcNow().UtcDateTime);
                    notified++;
                }

                // The staged emails are saved inside the batch transaction, together with the sent
                // marks set above.
                await outboxWriter.SaveStagedAsync(token);
            },
            cancellationToken);
        return notified;
    }

    /// <summary>Processes batch after batch in its own transaction, clearing the tracking after each, until a batch is short.</summary>
    private async Task ProcessBatchesAsync<T>(
        Func<PersonApplicationIntakeCursor, Task<IReadOnlyList<T>>> findAfter,
        Func<T, PersonApplicationIntakeCursor> cursorAfter,
        Func<IReadOnlyList<T>, CancellationToken, Task> process,
        CancellationToken cancellationToken)
    {
        var cursor = PersonApplicationIntakeCursor.Start;
        while (true)
        {
            var batch = await findAfter(cursor);
            if (batch.Count == 0)
            {
                return;
            }

            // The page is fetched outside the transaction; only the processing of that page runs
            // inside it.
            await unitOfWork.ExecuteInTransactionAsync(async token =>
            {
                await process(batch, token);
                return true;
            }, cancellationToken);
            // Clearing tracking after each commit releases the loaded entities before the next
            // page is fetched.
            repository.ClearTracking();
            if (batch.Count < BatchSize)
            {
                return;
            }

            // Example: a full page of 100 moves the cursor to its last item and fetches again,
            // while a page of 37 ends the pass at the check above without another query.
            cursor = cursorAfter(batch[^1]);
        }
    }
}
