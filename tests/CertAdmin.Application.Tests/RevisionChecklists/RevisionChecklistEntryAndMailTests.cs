/*
 * Tests for revision-checklist entries and their e-mail side effects: reading entries, posting
 * text entries, deleting them, serving their files, uploading file entries, notifying holders,
 * sending reminders, and creating portfolio checklists from templates. A shared `Ports` container
 * hands out substitutes added in the constructor or in a test. It is also given the mail options,
 * a unit of work set up to run operations for the result types these services use, and a fake
 * clock. Mail never goes out directly. Each test checks what was enqueued on the outbox writer,
 * and sometimes that the staged items were saved.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Outbox;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Email;
using CertAdmin.Application.Features.Documents;
using CertAdmin.Application.Features.Notifications;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.RevisionChecklists;
using CertAdmin.Application.Features.RevisionChecklists.CreateRevisionChecklistEntries;
using CertAdmin.Application.Storage;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;

namespace CertAdmin.Application.Tests.RevisionChecklists;

public class RevisionChecklistEntryAndMailTests
{
    /// <summary>
    /// Reused notification row. Its e-mail value becomes the outbox recipient, and its text becomes
    /// the note snippet in the payload data.
    /// </summary>
    private static readonly RevisionChecklistNotificationEmail Note = new("Kari", "kari@firma.no", "TE-1", "Dør", "Ola", "Se vedlegg", "ola@sintef.no");
    private readonly Ports ports = new();
    private readonly IOutboxWriter outbox;
    private readonly IRevisionChecklistEntryRepository entries;
    private readonly IRevisionChecklistEntryQuery entryQuery;
    private readonly IFileStorageProvider storage;
    /// <summary>
    /// `Options.Create` wraps this same instance, so a test that changes a property here later (for
    /// example turning `Enable` off) changes what services resolved afterwards see.
    /// </summary>
    private readonly RevisionChecklistMailOptions mail = new() { Enable = true, SenderMail = "no-reply@sintef.no", Template = new() { Subject = "Ny melding", TemplateId = "d-1" } };

    public RevisionChecklistEntryAndMailTests()
    {
        outbox = ports.Add<IOutboxWriter>();
        entries = ports.Add<IRevisionChecklistEntryRepository>();
        entryQuery = ports.Add<IRevisionChecklistEntryQuery>();
        storage = ports.Add<IFileStorageProvider>();
        var resolver = ports.Add<ICurrentEmployeeResolver>();
        // The current employee resolves to id 7. Entry creation must pass this id in its
        // visibility scope, or the repository stub below will not match.
        resolver.ResolveCurrentEmployeeResultAsync().Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(7, [], null))));
        // The unit of work is told to run operations for each result type these services wrap in a
        // transaction. The fake clock gives a fixed "now" for cutoffs and reminder dates.
        ports.With(Options.Create(mail))
            .With(Substitute.For<IUnitOfWork>().RunsOperations<RevisionChecklistTaskMessageDto>().RunsOperations<Result<RevisionChecklistDeletedEntry>>()
                .RunsOperations<IReadOnlyList<RevisionChecklistTaskMessageDto>>().RunsOperations<bool>())
            .With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(2026, 12, 10, 8, 0, 0, TimeSpan.Zero)));
    }

    [Fact]
    public async Task A_sections_entries_are_read()
    {
        entryQuery.GetEntriesAsync(1).Returns([new RevisionChecklistTaskMessageDto()]);
        entryQuery.GetEntryAsync(1, 2).Returns(new RevisionChecklistTaskMessageDto { Id = 2 });
        var service = ports.Resolve<RevisionChecklistEntryReadService>();

        // The read service wraps the query's list in a success result, here with the single
        // stubbed entry.
        Assert.Single(Assert.IsType<Result<List<RevisionChecklistTaskMessageDto>>.Succeeded>(await service.GetEntriesAsync(1)).Value);
        Assert.IsType<Result<RevisionChecklistTaskMessageDto>.Succeeded>(await service.GetEntryAsync(1, 2));
    }

    [Fact]
    public async Task A_text_entry_is_posted_for_the_employee_and_its_mails_staged()
    {
        var dto = new RevisionChecklistTaskMessageCreateDto { TaskId = 3, Text = "Se vedlegg" };
        // This stub matches only when the scope carries employee 7, which ties the created entry
        // to the resolved employee.
        entries.CreateEntryAsync(1, 3, dto, "Ola", "ola@sintef.no", Arg.Is<UserNotificationVisibilityScope>(s => s.EmployeeId == 7), default)
            .Returns(new RevisionChecklistEntryCreateResult(new RevisionChecklistTaskMessageDto { Id = 5 }, [Note]));

        var result = await ports.Resolve<RevisionChecklistEntryMutationService>().CreateEntryAsync(1, dto, "Ola", "ola@sintef.no");

        Assert.Equal(5, Assert.IsType<Result<RevisionChecklistTaskMessageDto>.Succeeded>(result).Value.Id);
        // The recipient comes from the notification row, while the template id and sender come
        // from the mail options. The payload's note snippet is the posted text.
        outbox.Received(1).EnqueueTemplateEmail(Arg.Is<OutboxTemplateEmailPayload>(p =>
            p.ToMail == "kari@firma.no" && p.TemplateId == "d-1" && p.FromMail == "no-reply@sintef.no" && p.Data["noteSnippet"] == "Se vedlegg"));
        // Enqueued mail is only staged until `SaveStagedAsync` runs, so creation must save the
        // outbox exactly once.
        await outbox.Received(1).SaveStagedAsync(default);
    }

    [Fact]
    public async Task An_entry_with_replies_is_kept_and_a_deleted_entrys_file_goes()
    {
        var entry = new RevisionChecklistTaskMessage { StorageKey = "k/1.pdf" };
        // The tuple's flag is false here, so entry 2 can be deleted. Entry 3 returns true and must
        // be refused with a conflict, because it has replies.
        entries.GetEntryDeletionContextAsync(1, 2, default).Returns((entry, false));
        entries.GetEntryDeletionContextAsync(1, 3, default).Returns((new RevisionChecklistTaskMessage(), true));
        var service = ports.Resolve<RevisionChecklistEntryMutationService>();

        Assert.IsType<Result.Succeeded>(await service.DeleteEntryAsync(1, 2));
        Assert.IsType<ResultFailure.ConflictFailure>(((Result.Failed)await service.DeleteEntryAsync(1, 3)).Failure);
        // Entry 4 is not stubbed, so its default context is treated as not found.
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result.Failed)await service.DeleteEntryAsync(1, 4)).Failure);
        await entries.Received(1).StageDeleteEntryAsync(entry, default);
        // The stored file is removed only for the entry that was actually deleted.
        await storage.Received(1).DeleteIfExistsAsync("k/1.pdf");
    }

    [Fact]
    public async Task An_entrys_file_comes_from_storage_or_its_stored_bytes()
    {
        entryQuery.GetEntryFileMetadataAsync(1, 2).Returns(new RevisionChecklistEntryFileStorageMetadata("k/2.pdf", "2.pdf", "application/pdf", []));
        // Entry 3 has a blank storage key and three stored bytes. The assertion below expects
        // those three bytes back instead of a storage download.
        entryQuery.GetEntryFileMetadataAsync(1, 3).Returns(new RevisionChecklistEntryFileStorageMetadata("", "3.pdf", "application/pdf", [1, 2, 3]));
        storage.DownloadAsync("k/2.pdf").Returns(new MemoryStream([1]));
        var service = ports.Resolve<RevisionChecklistEntryMutationService>();

        // The entry with a key is served from the one-byte stream that storage returns.
        Assert.Equal(1, Assert.IsType<Result<RevisionChecklistMessageFileResult>.Succeeded>(await service.GetEntryFileAsync(1, 2)).Value.Content.Length);
        Assert.Equal(3, Assert.IsType<Result<RevisionChecklistMessageFileResult>.Succeeded>(await service.GetEntryFileAsync(1, 3)).Value.Content.Length);
        // No metadata for entry 4 gives a failed result.
        Assert.IsType<Result<RevisionChecklistMessageFileResult>.Failed>(await service.GetEntryFileAsync(1, 4));
    }

    [Fact]
    public async Task Entries_with_files_upload_under_the_sections_key_and_stage_their_mails()
    {
        entryQuery.GetRevisionChecklistAttachmentStorageContextAsync(1, default).Returns(new RevisionChecklistAttachmentStorageContext(4, "TE-1", 2, "Acme", 1));
        storage.IsConfigured.Returns(true);
        // The upload returns the key it was given, so the metadata passed on holds the key that
        // the use case built.
        storage.UploadAsync(Arg.Any<Stream>(), Arg.Any<string>(), Arg.Any<string?>(), Arg.Any<IDictionary<string, string>?>()).Returns(call => call.ArgAt<string>(1));
        // The single file's key must contain the section segment for section 1, which proves
        // uploads are filed under the section passed to the use case.
        entries.CreateEntriesAsync(1, null, "Vedlegg", false, null, Arg.Is<IReadOnlyList<RevisionChecklistEntryFileMetadata>>(f => f.Single().StorageKey.Contains("/sections/1/")),
                "Ola", "ola@sintef.no", Arg.Any<UserNotificationVisibilityScope>(), default)
            .Returns(new RevisionChecklistEntriesCreateResult([new RevisionChecklistTaskMessageDto()], [Note]));

        var result = await ports.Resolve<CreateRevisionChecklistEntriesUseCase>().ExecuteAsync(
            1, null, "Vedlegg", false, null, [new FileUploadItem(new MemoryStream([1]), "a.pdf", "application/pdf")], "Ola", "ola@sintef.no", default);

        Assert.Single(Assert.IsType<Result<IReadOnlyList<RevisionChecklistTaskMessageDto>>.Succeeded>(result).Value);
        outbox.Received(1).EnqueueTemplateEmail(Arg.Any<OutboxTemplateEmailPayload>());
    }

    [Fact]
    public async Task Holder_messages_are_mailed_through_the_outbox_unless_mail_is_switched_off()
    {
        var holderMessages = ports.Add<IHolderChecklistMessageNotificationRepository>();
        ports.With(Substitute.For<ILogger<HolderChecklistMessageNotificationService>>());
        // The stub only answers for a cutoff seven days before the fake clock's time. If the
        // service computed any other cutoff, it would see no messages.
        holderMessages.GetUnnotifiedHolderMessagesAsync(new DateTime(2026, 12, 3, 8, 0, 0), default).Returns([new HolderChecklistMessage(1, 4, "kunde@firma.no")]);
        // Two notifications are staged: one valid, and one whose address is only whitespace.
        holderMessages.StageHolderMessageNotificationsAsync(Arg.Any<HolderChecklistMessage>(), default).Returns([Note, Note with { Email = " " }]);
        var service = ports.Resolve<HolderChecklistMessageNotificationService>();

        Assert.Equal(1, await service.NotifyAsync(7));
        // Exactly one mail is enqueued, so the whitespace-only address is skipped.
        outbox.Received(1).EnqueueTemplateEmail(Arg.Any<OutboxTemplateEmailPayload>());
        // This switches mail off on the shared options instance. The sender resolved next then
        // stages nothing and reports 0.
        mail.Enable = false;
        Assert.Equal(0, ports.Resolve<RevisionChecklistNotificationEmailSender>().StageForDelivery([Note], outbox));
    }

    [Fact]
    public async Task Reminders_go_once_per_approval_with_its_due_tasks()
    {
        var reminders = ports.Add<IRevisionChecklistReminderRepository>();
        mail.ReminderTemplate = new() { Subject = "Påminnelse", TemplateId = "d-2" };
        // The local helper builds a task that has a due date and sits under the given approval,
        // reached through its section and checklist.
        RevisionChecklistTask Task(int approvalId) => new() { Description = "Send rapport", DueDate = new DateTime(2026, 12, 1), Section = new() { RevisionChecklist = new() { ApprovalId = approvalId } } };
        // Three due tasks fall under two approvals: two under approval 4 and one under approval 5.
        reminders.GetReminderCandidatesAsync(new DateOnly(2026, 12, 10), default).Returns([Task(4), Task(4), Task(5)]);
        // Approval 4 has a main address and one copy address. Approval 5 has no address and no
        // copies, so it cannot be mailed.
        reminders.GetRecipientsAsync(Arg.Any<IReadOnlyCollection<int>>(), default).Returns(
        [
            new RevisionChecklistReminderRecipients(4, "TE-4", "Dør", "Acme", "post@acme.no", ["pl@sintef.no"]),
            new RevisionChecklistReminderRecipients(5, "TE-5", "Vindu", "Uten", null, []),
        ]);

        var result = await ports.Resolve<RevisionChecklistReminderService>().SendRemindersAsync(default);

        // One mail goes out and the second value is 2. That value matches the two approvals among
        // the candidates, or equally approval 4's two tasks.
        Assert.Equal(new RevisionChecklistReminderResult(1, 2), result);
        // The single mail goes to approval 4's address, copies its one extra address, and lists
        // both of its tasks on separate lines.
        outbox.Received(1).EnqueueTemplateEmail(Arg.Is<OutboxTemplateEmailPayload>(p =>
            p.ToMail == "post@acme.no" && p.CcMails.Single() == "pl@sintef.no" && p.Data["tasks"].Split('\n').Length == 2));
    }

    [Fact]
    public async Task A_portfolio_checklist_is_made_from_a_template_with_due_dates_after_the_start()
    {
        var portfolio = ports.Add<IRevisionPortfolioChecklistQuery>();
        var templates = ports.Add<IRevisionChecklistTemplateQuery>();
        var access = ports.Add<IRevisionChecklistAccessQuery>();
        var mutations = ports.Add<IRevisionChecklistMutationRepository>();
        portfolio.GetApprovalContextAsync(4).Returns(new RevisionPortfolioApprovalContext(4, ApprovalTypeId.TE, 3, null, RevisionPortfolioRoutingMode.Automatic));
        // The first lookup finds no checklist. A later lookup returns checklist 9, so any re-read
        // after staging sees the new one.
        portfolio.GetExistingChecklistAsync(4).Returns(null, new RevisionChecklistDto { Id = 9 });
        access.CanCreateForApprovalAsync(4, Arg.Any<RevisionPortfolioAccess>()).Returns(true);
        // The template has one section with one task, due 14 days after the start date.
        templates.GetTemplateAsync(2).Returns(new RevisionChecklistTemplateDto
        {
            Name = "Revisjon",
            Sections = [new() { Title = "Dokumenter", Tasks = [new() { Description = "Send", DueDaysFromStart = 14 }] }]
        });
        var scope = new RevisionPortfolioChecklistCreateScope(7, new RevisionPortfolioAccess(7, 3, false, false), "ola");

        // The start date plus 14 days must appear as the staged task's due date.
        var created = await ports.Resolve<IRevisionPortfolioChecklistCreationService>().CreateFromTemplateAsync(4, 2, new DateTime(2027, 1, 1), scope, default);

        Assert.True(Assert.IsType<Result<RevisionPortfolioChecklistCreation>.Succeeded>(created).Value.Created);
        // The staged dto must carry approval 4 and that computed due date, together with the
        // scope's user name.
        mutations.Received(1).StageCreateRevisionChecklist(Arg.Is<RevisionChecklistCreateDto>(c =>
            c.ApprovalId == 4 && c.Sections.Single().Tasks.Single().DueDate == new DateTime(2027, 1, 15)), Arg.Any<DateTime>(), true, "ola");
    }

    [Fact]
    public async Task Portfolio_checklist_creation_names_each_failure_and_returns_an_existing_checklist()
    {
        var portfolio = ports.Add<IRevisionPortfolioChecklistQuery>();
        var access = ports.Add<IRevisionChecklistAccessQuery>();
        ports.Add<IRevisionChecklistTemplateQuery>();
        ports.Add<IRevisionChecklistMutationRepository>();
        // Every approval id below 8 has a context, and id 6 is marked as excluded from routing.
        // Ids 8 and up, such as 9, have none.
        portfolio.GetApprovalContextAsync(Arg.Is<int>(id => id < 8)).Returns(call => new RevisionPortfolioApprovalContext(
            call.Arg<int>(), ApprovalTypeId.TE, null, null, call.Arg<int>() == 6 ? RevisionPortfolioRoutingMode.Excluded : RevisionPortfolioRoutingMode.Automatic));
        // Access is granted for every approval except 5.
        access.CanCreateForApprovalAsync(Arg.Is<int>(id => id != 5), Arg.Any<RevisionPortfolioAccess>()).Returns(true);
        // Only approval 7 already has a checklist.
        portfolio.GetExistingChecklistAsync(7).Returns(new RevisionChecklistDto { Id = 1 });
        var scope = new RevisionPortfolioChecklistCreateScope(7, new RevisionPortfolioAccess(7, null, false, false), "ola");
        var service = ports.Resolve<IRevisionPortfolioChecklistCreationService>();

        // The helper returns the failure detail, or null when the call succeeds.
        async Task<string?> Failure(int approvalId, int templateId = 1) =>
            (await service.CreateFromTemplateAsync(approvalId, templateId, DateTime.Today, scope, default) as Result<RevisionPortfolioChecklistCreation>.Failed)?.Failure.Detail;

        // An id of 0 is rejected before any lookup.
        Assert.Equal(RevisionPortfolioChecklistCreationFailure.InvalidApprovalId, await Failure(0));
        // The same goes for a template id of 0.
        Assert.Equal(RevisionPortfolioChecklistCreationFailure.InvalidTemplateId, await Failure(4, templateId: 0));
        Assert.Equal(RevisionPortfolioChecklistCreationFailure.ApprovalNotFound, await Failure(9));
        Assert.Equal(RevisionPortfolioChecklistCreationFailure.NotAuthorized, await Failure(5));
        Assert.Equal(RevisionPortfolioChecklistCreationFailure.NotEligible, await Failure(6));
        // Approval 4 passes every check, but template 1 is not stubbed, so the selected template
        // is reported missing.
        Assert.Equal(RevisionPortfolioChecklistCreationFailure.SelectedTemplateNotFound, await Failure(4));
        // The five-year path looks up its own template. For approval 4 nothing is stubbed, so this
        // template is the one reported missing.
        Assert.Equal(RevisionPortfolioChecklistCreationFailure.FiveYearTemplateNotFound,
            ((Result<RevisionPortfolioChecklistCreation>.Failed)await service.CreateFiveYearAsync(4, scope, default)).Failure.Detail);
        // Approval 7 already has a checklist, so the five-year call succeeds without creating one.
        // It must therefore check for an existing checklist before the template lookup.
        Assert.False(((Result<RevisionPortfolioChecklistCreation>.Succeeded)await service.CreateFiveYearAsync(7, scope, default)).Value.Created);
    }
}
