/*
 * Exercises AccessRequestReviewService against substitute ports. The constructor signs in a
 * SIC-medarbeider with employee id 9 and makes any template key resolve to template "d-1" version
 * "v1", whose version supplies the mail subject. Each test stubs one repository decision, calls
 * approve, reject or reopen, and checks which mail, provisioning call or failure follows. The
 * Service property resolves anew on each access, but the substitutes are fields, so stubs set
 * before the call are what the service sees.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Messaging;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Email;
using CertAdmin.Application.Features.AccessRequests;
using CertAdmin.Application.Features.EmailTemplateEditor;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace CertAdmin.Application.Tests.Identity;

public class AccessRequestTests
{
    private readonly IAccessRequestRepository repository = Substitute.For<IAccessRequestRepository>();
    private readonly IUserProvisioningService provisioning = Substitute.For<IUserProvisioningService>();
    private readonly ICurrentEmployeeResolver resolver = Substitute.For<ICurrentEmployeeResolver>();
    private readonly IEmailTemplateRepository templates = Substitute.For<IEmailTemplateRepository>();
    private readonly ISendgridTemplateClient sendgrid = Substitute.For<ISendgridTemplateClient>();
    private readonly IEmailService email = Substitute.For<IEmailService>();
    /// <summary>
    /// A single shared request of kind Granted. Approval mails are expected at its RequestedEmail
    /// and RequestedName, and rejection mails at its RequestedByEmail and RequestedByName.
    /// </summary>
    private readonly AccessRequestDto request = new() { Id = Guid.NewGuid(), Kind = AccessRequestKind.Granted, RequestedEmail = "ny@firma.no", RequestedName = "Ny", RequestedByEmail = "sjef@firma.no", RequestedByName = "Sjef" };

    public AccessRequestTests()
    {
        SignedIn("SIC-medarbeider");
        // The summary echoes the requested key, so every key maps to the same template and version
        // ids. Only the approve test's Received check on GetByKeyAsync pins which key is actually
        // used.
        templates.GetByKeyAsync(Arg.Any<string>(), Arg.Any<CancellationToken>())
            .Returns(call => new EmailTemplateSummaryDto { Key = call.Arg<string>(), SendgridTemplateId = "d-1", SendgridVersionId = "v1" });
        sendgrid.GetTemplateVersionAsync("d-1", "v1", Arg.Any<CancellationToken>()).Returns(Result.Success(new SendgridTemplateVersion("Tilgang", "<p/>")));
    }

    private AccessRequestReviewService Service => Composition.Resolve<AccessRequestReviewService>(services => services
        .AddSingleton(repository).AddSingleton(provisioning).AddSingleton(resolver).AddSingleton(templates)
        .AddSingleton(sendgrid).AddSingleton(email).AddSingleton(TimeProvider.System)
        .AddSingleton(Substitute.For<IUnitOfWork>().RunsOperations<Result<AccessRequestDto>>())
        .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>)));

    /// <summary>
    /// Re-stubs the resolver so the current employee is id 9 with the given roles. A later call
    /// replaces the earlier roles, and the forbidden test relies on that.
    /// </summary>
    private void SignedIn(params string[] roles) =>
        resolver.ResolveCurrentEmployeeResultAsync(Arg.Any<CancellationToken>())
            .Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(9, roles, null))));

    [Fact]
    public async Task Approve_decides_sends_the_granted_mail_and_queues_the_login()
    {
        // Employee id 9 and note "ok" must match exactly. Other arguments get the substitute's
        // default instead of this decision.
        repository.ApproveAsync(request.Id, 9, Arg.Any<DateTime>(), "ok", Arg.Any<CancellationToken>())
            .Returns(new AccessRequestDecision(request, "ny@firma.no", WasDecidedByThisCall: true));

        Assert.IsType<Result<AccessRequestDto>.Succeeded>(await Service.ApproveAsync(request.Id, "ok"));

        await email.Received(1).SendTemplateMailAsync("ny@firma.no", "Ny",
            Arg.Is<EmailTemplateMessageOptions>(o => o.Subject == "Tilgang" && o.TemplateId == "d-1" && o.Data["name"] == "Ny"),
            false, Arg.Any<CancellationToken>());
        await templates.Received(1).GetByKeyAsync("AccessRequestGranted", Arg.Any<CancellationToken>());
        // The login is queued for the email carried by the decision, with the flag values true and
        // false exactly.
        await provisioning.Received(1).QueueCreateUserAsync("ny@firma.no", true, false, Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task The_granted_mail_goes_only_when_this_call_decided()
    {
        // Here the decision was made by an earlier call: WasDecidedByThisCall is false and no
        // email is carried. The result still succeeds, but no mail is sent and no login is queued.
        repository.ApproveAsync(request.Id, 9, Arg.Any<DateTime>(), null, Arg.Any<CancellationToken>())
            .Returns(new AccessRequestDecision(request, null, WasDecidedByThisCall: false));

        Assert.IsType<Result<AccessRequestDto>.Succeeded>(await Service.ApproveAsync(request.Id));
        await email.DidNotReceiveWithAnyArgs().SendTemplateMailAsync(default!, default!, default!, default, default);
        await provisioning.DidNotReceiveWithAnyArgs().QueueCreateUserAsync(default!);
    }

    [Fact]
    public async Task Reject_sends_the_rejected_mail_to_the_requester_when_it_changed_the_request()
    {
        // Transitioned: true marks that this call changed the request. The rejection mail then
        // goes to the person who made the request, not the person it was made for.
        repository.RejectAsync(request.Id, 9, Arg.Any<DateTime>(), "nei", Arg.Any<CancellationToken>())
            .Returns(new AccessRequestRejection(request, Transitioned: true));

        Assert.IsType<Result<AccessRequestDto>.Succeeded>(await Service.RejectAsync(request.Id, "nei"));
        await email.Received(1).SendTemplateMailAsync("sjef@firma.no", "Sjef", Arg.Any<EmailTemplateMessageOptions>(), false, Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task Reopen_gives_the_repositorys_answer()
    {
        repository.ReopenAsync(request.Id, Arg.Any<CancellationToken>()).Returns(Result.Success(request));

        // Assert.Same shows that the repository's DTO is handed back as the same instance.
        Assert.Same(request, Assert.IsType<Result<AccessRequestDto>.Succeeded>(await Service.ReopenAsync(request.Id)).Value);
    }

    [Fact]
    public async Task Only_administrators_and_sic_decide_and_a_note_is_at_most_2000_characters()
    {
        // 2001 characters is one over the limit. Validation fails while the caller is still an
        // allowed SIC-medarbeider, so this is the note check and not the role check.
        var tooLong = Assert.IsType<Result<AccessRequestDto>.Failed>(await Service.RejectAsync(request.Id, new string('x', 2001)));
        Assert.IsType<ResultFailure.ValidationFailure>(tooLong.Failure);

        // Switching to a role outside the allowed set yields a forbidden failure.
        SignedIn("Prosjektleder");
        var forbidden = Assert.IsType<Result<AccessRequestDto>.Failed>(await Service.ApproveAsync(request.Id));
        Assert.IsType<ResultFailure.ForbiddenFailure>(forbidden.Failure);
        // Neither case reached the repository, so both checks happen before any data access.
        Assert.Empty(repository.ReceivedCalls());
    }
}
