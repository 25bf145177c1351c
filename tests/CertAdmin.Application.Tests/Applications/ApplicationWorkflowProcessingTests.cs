/*
 * Exercises three background paths of the application workflow, and each test builds its
 * substitutes with ports.Add and the code under test with ports.Resolve. The reconciliation test
 * pages through uninitialized submissions with a keyset cursor and checks how each initialization
 * outcome is counted. The reminder test checks that closed tasks are skipped and that each
 * reminder key is staged only once. The notification test checks that one failing mail does not
 * stop the rest. The file test covers internal attachment upload, the deletion of the stored
 * object when registration fails, and download.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Applications;
using CertAdmin.Application.Features.Applications.FollowUp;
using CertAdmin.Application.Features.Applications.Processing;
using CertAdmin.Application.Features.Applications.Workflow;
using CertAdmin.Application.Storage;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Time.Testing;
using NSubstitute.ExceptionExtensions;
using NSubstitute.ReturnsExtensions;

namespace CertAdmin.Application.Tests.Applications;

public class ApplicationWorkflowProcessingTests
{
    private static readonly DateTime Now = new(2026, 12, 10, 8, 0, 0, DateTimeKind.Utc);
    private readonly Ports ports = new();

    public ApplicationWorkflowProcessingTests()
    {
        // Pins the clock to Now, so stubs that match on Now as an argument only fire if the
        // processor reads time from this provider.
        ports.With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(Now)));
    }

    [Fact]
    public async Task Reconciliation_walks_the_batches_and_counts_each_outcome_with_a_diagnostic_for_each_failure()
    {
        var repository = ports.Add<IApplicationInternalWorkflowRepository>();
        // The first page is exactly BatchSize long, which makes the processor ask for another
        // page, using the last item's SubmittedAt and Id as the cursor.
        var first = Enumerable.Range(0, ApplicationInternalWorkflowProcessor.BatchSize)
            .Select(i => new ApplicationSubmission { Id = Guid.NewGuid(), SubmittedAt = Now.AddMinutes(i) }).ToList();
        var last = new ApplicationSubmission { Id = Guid.NewGuid(), SubmittedAt = Now.AddDays(1) };
        repository.FindUninitializedAsync(new WorkflowReconciliationCursor(null, null), ApplicationInternalWorkflowProcessor.BatchSize).Returns(first);
        // The second page holds one item, fewer than BatchSize, so the walk ends after it.
        repository.FindUninitializedAsync(new WorkflowReconciliationCursor(first[^1].SubmittedAt, first[^1].Id), ApplicationInternalWorkflowProcessor.BatchSize).Returns([last]);
        // This catch-all setup is made first, so the id-specific setups below override it for
        // their ids. Every other submission counts as newly initialized.
        repository.InitializeAsync(Arg.Any<Guid>(), Now).Returns(new WorkflowInitializationResult(true, false));
        repository.InitializeAsync(first[0].Id, Now).Returns(new WorkflowInitializationResult(false, false));
        repository.InitializeAsync(first[1].Id, Now).Returns(new WorkflowInitializationResult(false, true));
        // A result that carries a code and a message is counted as a failure with a diagnostic,
        // not as already initialized, even though both flags are false.
        repository.InitializeAsync(first[2].Id, Now).Returns(new WorkflowInitializationResult(false, false, "MissingPayload", "Søknaden mangler innhold."));
        // A thrown exception also counts as a failure, and its message becomes the diagnostic
        // text.
        repository.InitializeAsync(last.Id, Now).ThrowsAsync(new InvalidOperationException("Låst"));

        var result = await ports.Resolve<IApplicationInternalWorkflowProcessor>().ReconcileAsync();

        // 100 + 1 = 101 are scanned. Of these, first[0] is already initialized, first[1] is
        // terminal, and first[2] and last failed, leaving 101 - 4 = 97 initialized.
        Assert.Equal((101, 97, 1, 1, 2), (result.Scanned, result.Initialized, result.AlreadyInitialized, result.Terminal, result.Failed));
        // Diagnostics follow processing order. The exception is reported under the code
        // InitializationFailed.
        Assert.Equal([new(first[2].Id, "MissingPayload", "Søknaden mangler innhold."), new(last.Id, "InitializationFailed", "Låst")], result.Diagnostics);
        // ClearTracking is called once per fetched batch, so two pages give two calls.
        repository.Received(2).ClearTracking();
    }

    [Fact]
    public async Task Reminders_of_closed_tasks_are_stale_and_each_key_is_staged_once()
    {
        var repository = ports.Add<IApplicationInternalWorkflowRepository>();
        // Only the task id and state vary. The expected key 7:2:1:4 is made from task id 7 and the
        // fixed values 2, 1 and 4 in this helper.
        WorkflowReminderCandidate Candidate(long taskId, ApplicationWorkflowTaskState state) =>
            new(taskId, Guid.NewGuid(), 3, "a@sintef.no", "A", default, 2, 1, Now, 4, state);
        repository.FindDueRemindersAsync(Now, ApplicationInternalWorkflowProcessor.BatchSize)
            .Returns([Candidate(7, ApplicationWorkflowTaskState.Open), Candidate(8, ApplicationWorkflowTaskState.Open), Candidate(9, ApplicationWorkflowTaskState.Done)]);
        // Only task 7 stages. Task 8 gets the substitute's default of false, as if its key had
        // already been staged.
        repository.TryStageReminderAsync(Arg.Is<WorkflowReminderCandidate>(c => c.TaskId == 7), "7:2:1:4", Now).Returns(true);

        var result = await ports.Resolve<IApplicationInternalWorkflowProcessor>().EmitRemindersAsync();

        // Three candidates are found, and there is one each for staged task 7, refused task 8 and
        // closed task 9.
        Assert.Equal(new WorkflowReminderResult(3, 1, 1, 1), result);
        // The closed task is judged stale before any staging is attempted.
        await repository.DidNotReceive().TryStageReminderAsync(Arg.Is<WorkflowReminderCandidate>(c => c.TaskId == 9), Arg.Any<string>(), Arg.Any<DateTime>());
    }

    [Fact]
    public async Task A_failed_task_mail_is_logged_and_the_others_still_go()
    {
        ports.Add<IApplicationWorkflowTaskRecipientQuery>().GetRecipientsAsync(Arg.Any<Guid>(), Arg.Any<IReadOnlyCollection<int>>())
            .Returns([new ApplicationWorkflowTaskRecipient(1, "A", "a@sintef.no"), new ApplicationWorkflowTaskRecipient(2, "B", "b@sintef.no")]);
        var sender = ports.Add<IApplicationWorkflowEmailSender>();
        // Mail to recipient A throws, while mail to B goes through normally.
        sender.SendAsync(Arg.Is<ApplicationWorkflowEmailMessage>(m => m.RecipientName == "A")).ThrowsAsync(new InvalidOperationException("SMTP"));
        ports.With(Substitute.For<ILogger<ApplicationWorkflowTaskNotificationService>>());

        // NotifyAsync returns 1 because only B's mail went out. A's failure is handled through the
        // logger substitute rather than thrown.
        Assert.Equal(1, await ports.Resolve<ApplicationWorkflowTaskNotificationService>().NotifyAsync(Guid.NewGuid(), [1, 2]));
    }

    [Fact]
    public async Task Internal_files_are_stored_registered_and_downloaded_and_removed_again_when_the_registration_fails()
    {
        var applicationId = Guid.NewGuid();
        var followUpId = Guid.NewGuid();
        var employee = new CurrentEmployeeContext(1, ["SIC-medarbeider"], null);
        var resolver = ports.Add<ICurrentEmployeeResolver>();
        resolver.ResolveCurrentEmployeeAsync().Returns(employee);
        resolver.ResolveCurrentEmployeeResultAsync().Returns(Result.Success(new CurrentEmployeeResolution(employee)));
        var registration = ports.Add<IApplicationWorkflowAttachmentRegistration>();
        // Only the call with 4 in this position passes the check. The same call with 3 is a
        // conflict, which the third upload uses.
        registration.CanRegisterAsync(applicationId, followUpId, 1, 4, 2).Returns(Result.Success());
        registration.CanRegisterAsync(applicationId, followUpId, 1, 3, 2).Returns(Result.Conflict("Endret"));
        // The first RegisterAsync call succeeds and echoes the generated attachment id. Every
        // later call returns a conflict.
        registration.RegisterAsync(applicationId, followUpId, 1, 4, 2, Arg.Any<ApplicationInternalAttachmentRegistration>())
            .Returns(call => Result.Success(new ApplicationInternalAttachmentRegistrationResult(applicationId, followUpId, call.Arg<ApplicationInternalAttachmentRegistration>().AttachmentId, 5, 3, 1)),
                _ => Result.Conflict<ApplicationInternalAttachmentRegistrationResult>("Endret"));
        var storage = ports.Add<IFileStorageProvider>();
        var files = ports.Add<IApplicationInternalFileQuery>();
        // Unknown attachments resolve to null until the reference for the first upload is stubbed
        // further down.
        files.GetAsync(applicationId, Arg.Any<Guid>(), Arg.Any<ApplicationReadAccessScope>(), Arg.Any<CancellationToken>()).ReturnsNull();
        var service = ports.Resolve<ApplicationInternalFileService>();

        var uploaded = Assert.IsType<Result<ApplicationInternalAttachmentRegistrationResult>.Succeeded>(
            await service.UploadAsync(applicationId, followUpId, 4, 2, new MemoryStream([1]), "kvittering.pdf", "application/pdf", 1)).Value;
        // The storage key is the application id and the new attachment id, both in N format, with
        // the file name after an underscore.
        var key = $"applications/{applicationId:N}/internal/{uploaded.AttachmentId:N}_kvittering.pdf";
        await storage.Received().UploadAsync(Arg.Any<Stream>(), key, "application/pdf", null, Arg.Any<CancellationToken>());
        Assert.IsType<Result<ApplicationInternalAttachmentRegistrationResult>.Failed>(
            await service.UploadAsync(applicationId, followUpId, 4, 2, new MemoryStream([1]), "kvittering.pdf", "application/pdf", 1));
        // The second upload stored its object under a new attachment id and then failed to
        // register. That object is deleted, and the first file is left in place.
        await storage.Received(1).DeleteIfExistsAsync(Arg.Is<string>(k => k != key), Arg.Any<CancellationToken>());
        Assert.IsType<Result<ApplicationInternalAttachmentRegistrationResult>.Failed>(
            await service.UploadAsync(applicationId, followUpId, 3, 2, new MemoryStream([1]), "kvittering.pdf", "application/pdf", 1));
        // The third upload fails at CanRegisterAsync before anything is stored, so storage saw
        // only two uploads.
        await storage.ReceivedWithAnyArgs(2).UploadAsync(default!, default!, default);

        files.GetAsync(applicationId, uploaded.AttachmentId, Arg.Any<ApplicationReadAccessScope>(), Arg.Any<CancellationToken>())
            .Returns(new InternalApplicationFileReference(key, "kvittering.pdf", "application/pdf"));
        Assert.Equal("kvittering.pdf", Assert.IsType<Result<ApplicationAttachmentFile>.Succeeded>(await service.GetAsync(applicationId, uploaded.AttachmentId)).Value.FileName);
        // A random id still hits the null setup, so the read fails.
        Assert.IsType<Result<ApplicationAttachmentFile>.Failed>(await service.GetAsync(applicationId, Guid.NewGuid()));
    }
}
