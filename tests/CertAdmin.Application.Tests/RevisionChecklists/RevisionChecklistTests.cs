/*
 * Tests for revision-checklist templates, checklist reads, creation, updates, activation, task
 * approval and notes, deletion with its stored files, and write-access checks. Services are
 * resolved from a shared `Ports` container holding the query, mutation, state and unit-of-work
 * substitutes plus a fake clock. Individual tests add more ports where needed. Most cases stub one
 * good id and leave others unstubbed, so those fall through to the substitutes' defaults as
 * not-found.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Outbox;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Email;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.RevisionChecklists;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;
using NSubstitute.ReturnsExtensions;
using static CertAdmin.Application.Features.RevisionChecklists.IRevisionChecklistMutationRepository;

namespace CertAdmin.Application.Tests.RevisionChecklists;

public class RevisionChecklistTests
{
    private readonly Ports ports = new();
    private readonly IRevisionChecklistQuery query;
    private readonly IRevisionChecklistMutationRepository mutations;
    private readonly IRevisionChecklistStateRepository states;
    private readonly IUnitOfWork unitOfWork;

    public RevisionChecklistTests()
    {
        query = ports.Add<IRevisionChecklistQuery>();
        mutations = ports.Add<IRevisionChecklistMutationRepository>();
        states = ports.Add<IRevisionChecklistStateRepository>();
        // The unit of work runs operations that return a plain result or a checklist result, which
        // covers the mutation and state services here.
        unitOfWork = ports.Add<IUnitOfWork>().RunsOperations<Result>().RunsOperations<Result<RevisionChecklist>>();
        ports.With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(2026, 12, 10, 8, 0, 0, TimeSpan.Zero)));
    }

    [Fact]
    public async Task Templates_are_read_created_and_updated()
    {
        var templates = ports.Add<IRevisionChecklistTemplateQuery>();
        var templateRepository = ports.Add<IRevisionChecklistTemplateRepository>();
        templates.GetTemplatesAsync(ApprovalTypeId.TE).Returns([new RevisionChecklistTemplateDto()]);
        templateRepository.CreateTemplateAsync(Arg.Any<RevisionChecklistTemplateUpdateDto>()).Returns(new RevisionChecklistTemplateDto { Id = 3 });

        Assert.Single(await ports.Resolve<RevisionChecklistTemplateReadService>().GetTemplatesAsync(ApprovalTypeId.TE));
        // Template 1 is not stubbed, so the single-template read fails.
        Assert.IsType<Result<RevisionChecklistTemplateDto>.Failed>(await ports.Resolve<RevisionChecklistTemplateReadService>().GetTemplateAsync(1));
        // Creation hands back the repository's dto directly rather than a result wrapper.
        Assert.Equal(3, (await ports.Resolve<RevisionChecklistTemplateMutationService>().CreateTemplateAsync(new())).Id);
        Assert.IsType<Result<RevisionChecklistTemplateDto>.Failed>(await ports.Resolve<RevisionChecklistTemplateMutationService>().UpdateTemplateAsync(1, new()));
    }

    [Fact]
    public async Task Checklists_are_listed_and_read_one_by_one()
    {
        var filter = new RevisionChecklistFilterDto { ApprovalId = 4 };
        query.GetRevisionChecklistsAsync(filter).Returns([new RevisionChecklistDto()]);
        query.GetRevisionChecklistAsync(1).Returns(new RevisionChecklistDto { Id = 1 });
        var service = ports.Resolve<RevisionChecklistReadService>();

        Assert.Single(await service.GetRevisionChecklistsAsync(filter));
        Assert.IsType<Result<RevisionChecklistDto>.Succeeded>(await service.GetRevisionChecklistAsync(1));
        Assert.IsType<Result<RevisionChecklistDto>.Failed>(await service.GetRevisionChecklistAsync(2));
    }

    [Fact]
    public async Task A_checklist_is_created_once_per_existing_approval_and_reread()
    {
        var dto = new RevisionChecklistCreateDto { ApprovalId = 4, Title = "Revisjon", IsActive = true };
        query.PersonApprovalExistsAsync(4).Returns(true);
        // The stub matches only the fake clock's time as the creation timestamp, with true and the
        // caller's name. So the service must take "now" from the injected clock.
        mutations.StageCreateRevisionChecklist(dto, new DateTime(2026, 12, 10, 8, 0, 0), true, "ola").Returns(new RevisionChecklist { Id = 9 });
        // After staging, the service re-reads the checklist by the new entity's id, 9.
        query.GetRevisionChecklistAsync(9).Returns(new RevisionChecklistDto { Id = 9 });
        var service = ports.Resolve<RevisionChecklistMutationService>();

        Assert.Equal(9, Assert.IsType<Result<RevisionChecklistDto>.Succeeded>(await service.CreateRevisionChecklistAsync(dto, "ola")).Value.Id);
        // Once the approval has a checklist, a second creation for it is a conflict.
        mutations.AnyChecklistForApprovalAsync(4).Returns(true);
        Assert.IsType<ResultFailure.ConflictFailure>(((Result<RevisionChecklistDto>.Failed)await service.CreateRevisionChecklistAsync(dto, "ola")).Failure);
        // Approval 5 is not known to exist, which gives not found rather than a conflict.
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result<RevisionChecklistDto>.Failed)await service.CreateRevisionChecklistAsync(new() { ApprovalId = 5, Title = "x" }, "ola")).Failure);
    }

    [Fact]
    public async Task An_update_needs_the_current_contract_version_and_the_checklists_own_approval()
    {
        // The update context holds checklist 9 tied to approval 4, with empty collections.
        var context = new UpdateContext(new RevisionChecklist { Id = 9, ApprovalId = 4 }, [], []);
        mutations.GetRevisionChecklistUpdateContextAsync(9).Returns(context);
        query.GetRevisionChecklistAsync(9).Returns(new RevisionChecklistDto { Id = 9 });
        var service = ports.Resolve<RevisionChecklistMutationService>();

        // Contract version 1 is accepted. Version 2 fails validation, a different approval id is a
        // conflict, and an unknown checklist is not found.
        Assert.IsType<Result<RevisionChecklistDto>.Succeeded>(await service.UpdateRevisionChecklistAsync(9, new() { ApprovalId = 4, IdentityContractVersion = 1 }, "ola"));
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<RevisionChecklistDto>.Failed)await service.UpdateRevisionChecklistAsync(9, new() { ApprovalId = 4, IdentityContractVersion = 2 }, "ola")).Failure);
        Assert.IsType<ResultFailure.ConflictFailure>(((Result<RevisionChecklistDto>.Failed)await service.UpdateRevisionChecklistAsync(9, new() { ApprovalId = 5, IdentityContractVersion = 1 }, "ola")).Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result<RevisionChecklistDto>.Failed)await service.UpdateRevisionChecklistAsync(8, new() { ApprovalId = 4, IdentityContractVersion = 1 }, "ola")).Failure);
        // Only the single valid update reaches staging, and it also stages a recalculation of the
        // active task.
        mutations.Received(1).StageUpdateRevisionChecklist(context, Arg.Any<RevisionChecklistUpdateDto>(), Arg.Any<DateTime>(), "ola");
        await mutations.Received(1).StageActiveTaskRecalculationAsync(9);
    }

    [Fact]
    public async Task Activation_leaves_one_active_checklist_and_one_active_task_among_their_siblings()
    {
        RevisionChecklist first = new() { IsActive = true }, second = new();
        RevisionChecklistTask taskA = new() { IsActive = true }, taskB = new();
        // Each context lists all siblings plus the one to activate. Activating the second
        // checklist must clear the first, and the same holds for the tasks.
        states.GetChecklistActivationContextAsync(2).Returns((new List<RevisionChecklist> { first, second }, second));
        states.GetTaskActivationContextAsync(7).Returns((new List<RevisionChecklistTask> { taskA, taskB }, taskB));
        var service = ports.Resolve<RevisionChecklistStateService>();

        Assert.IsType<Result.Succeeded>(await service.ActivateChecklistAsync(2));
        Assert.IsType<Result.Succeeded>(await service.ActivateTaskAsync(7));
        // Task 8 has no context, so activation fails.
        Assert.IsType<Result.Failed>(await service.ActivateTaskAsync(8));

        Assert.Equal((false, true, false, true), (first.IsActive, second.IsActive, taskA.IsActive, taskB.IsActive));
    }

    [Fact]
    public async Task A_task_is_approved_by_the_chosen_role_and_its_notes_updated()
    {
        // The task starts approved by the quality assurer, with that approver's name recorded.
        var task = new RevisionChecklistTask { QualityAssurerApproved = true, QualityAssurerApprovedBy = "kari" };
        mutations.GetRevisionChecklistTaskUpdateContextAsync(7).Returns(new TaskUpdateContext(3, task));
        states.GetTaskForUpdateAsync(7).Returns(task);
        var service = ports.Resolve<RevisionChecklistStateService>();

        // An approval by the project leader records the caller's name as approver.
        await service.UpdateTaskApprovalAsync(7, new() { ApprovalKind = RevisionChecklistTaskApprovalKind.ProjectLeader, Approved = true }, "ola");
        // Withdrawing the quality-assurer approval clears its approver name to null.
        await service.UpdateTaskApprovalAsync(7, new() { ApprovalKind = RevisionChecklistTaskApprovalKind.QualityAssurer, Approved = false }, "ola");
        await service.UpdateTaskNotesAsync(7, new() { ProjectLeaderNote = "Ok", InternalNote = "Sjekk" });

        Assert.Equal((true, "ola", false, (string?)null), (task.ProjectLeaderApproved, task.ProjectLeaderApprovedBy, task.QualityAssurerApproved, task.QualityAssurerApprovedBy));
        Assert.Equal(("Ok", "Sjekk"), (task.ProjectLeaderNote, task.InternalNote));
        // Exactly two recalculations are staged, one per approval change. The notes update stages
        // none.
        await mutations.Received(2).StageActiveTaskRecalculationAsync(3);
        // A request with the approval kind left at its default fails.
        Assert.IsType<Result.Failed>(await service.UpdateTaskApprovalAsync(7, new() { Approved = true }, "ola"));
    }

    [Fact]
    public async Task A_completed_or_active_checklist_is_not_deleted_and_a_deleted_ones_files_go()
    {
        var staging = ports.Add<IRevisionChecklistDeletionStagingRepository>();
        var storage = ports.Add<CertAdmin.Application.Storage.IFileStorageProvider>();
        ports.With(Substitute.For<IUnitOfWork>().RunsOperations<Result<RevisionChecklistDeletedStorageKeys>>());
        var free = new RevisionChecklist();
        // Checklist 1 is free. Its key list holds a duplicate and a blank key.
        staging.GetRevisionChecklistDeletionContextAsync(1).Returns((free, false, false, false, (IReadOnlyList<string>)["a", "a", " "]));
        // A completed checklist is refused. Checklist 3 is refused because its second flag is set.
        staging.GetRevisionChecklistDeletionContextAsync(2).Returns((new RevisionChecklist { CompletedAt = DateTime.Today }, false, false, false, (IReadOnlyList<string>)[]));
        staging.GetRevisionChecklistDeletionContextAsync(3).Returns((new RevisionChecklist(), false, true, false, (IReadOnlyList<string>)[]));
        var service = ports.Resolve<RevisionChecklistDeletionService>();

        Assert.IsType<Result.Succeeded>(await service.DeleteRevisionChecklistAsync(1));
        Assert.IsType<ResultFailure.ConflictFailure>(((Result.Failed)await service.DeleteRevisionChecklistAsync(2)).Failure);
        Assert.IsType<ResultFailure.ConflictFailure>(((Result.Failed)await service.DeleteRevisionChecklistAsync(3)).Failure);
        // Checklist 4 has no context, which gives not found.
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result.Failed)await service.DeleteRevisionChecklistAsync(4)).Failure);
        staging.Received(1).StageDeleteRevisionChecklist(free);
        // The duplicate key is deleted once only, so keys are de-duplicated before any storage
        // call.
        await storage.Received(1).DeleteIfExistsAsync("a");
    }

    [Fact]
    public async Task Write_access_is_asked_with_the_employees_portfolio_access()
    {
        var resolver = ports.Add<ICurrentEmployeeResolver>();
        var access = ports.Add<IRevisionChecklistAccessQuery>();
        // The current employee is id 7, with one role and a third value of 3.
        resolver.ResolveCurrentEmployeeAsync().Returns(new CurrentEmployeeContext(7, ["Prosjektleder"], 3));
        // Write access is granted only for task 1, and only when the portfolio access carries
        // employee 7.
        access.CanWriteTaskAsync(1, Arg.Is<RevisionPortfolioAccess>(a => a.EmployeeId == 7)).Returns(true);
        var guard = ports.Resolve<RevisionChecklistAccessGuard>();

        Assert.IsType<Result.Succeeded>(await guard.ForTaskAsync(1));
        // The section check is not stubbed, so access is denied and the result is forbidden.
        Assert.IsType<ResultFailure.ForbiddenFailure>(((Result.Failed)await guard.ForSectionAsync(1)).Failure);
        // With no current employee, the guard reports unauthorized instead of forbidden.
        resolver.ResolveCurrentEmployeeAsync().ReturnsNull();
        Assert.IsType<ResultFailure.UnauthorizedFailure>(((Result.Failed)await guard.ForChecklistAsync(1)).Failure);
    }
}
