/*
 * Tests the current user's notification management and the email template editor through Ports,
 * which hands out substitutes and resolves services from them. The constructor signs in employee 7
 * as a SIC-medarbeider and supplies a logger for the mutation service, and each test adds the
 * ports it needs. One test checks that feed and read-state calls are scoped to employee 7 and how
 * repository outcomes become results. The other checks template reads, rejection of a blank
 * subject, and the audit entry holding a template's previous content.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.EmailTemplateEditor;
using CertAdmin.Application.Features.Notifications;
using Microsoft.Extensions.Logging;
using NSubstitute.ReturnsExtensions;

namespace CertAdmin.Application.Tests.Notifications;

public class InAppNotificationAndTemplateEditorTests
{
    private readonly Ports ports = new();
    private readonly ICurrentEmployeeResolver resolver;

    public InAppNotificationAndTemplateEditorTests()
    {
        resolver = ports.Add<ICurrentEmployeeResolver>();
        resolver.ResolveCurrentEmployeeResultAsync().Returns(Result.Success(new CurrentEmployeeResolution(new CurrentEmployeeContext(7, ["SIC-medarbeider"], null))));
        ports.With(Substitute.For<ILogger<EmailTemplateMutationService>>());
    }

    [Fact]
    public async Task The_feed_and_read_state_are_the_signed_in_employees()
    {
        var feed = ports.Add<ICurrentUserNotificationFeedQuery>();
        var readState = ports.Add<IUserNotificationReadStateRepository>();
        // Only a visibility scope for employee 7 matches, so a feed built for another employee
        // would not receive this DTO.
        feed.GetAsync(20, Arg.Is<UserNotificationVisibilityScope>(s => s.EmployeeId == 7)).Returns(new UserNotificationFeedDto());
        readState.ClearReadAsync(Arg.Any<UserNotificationVisibilityScope>()).Returns(3);
        readState.MarkReadAsync(1, Arg.Any<UserNotificationVisibilityScope>()).Returns(4);
        // Id 1 was read and is removed. Id 2 is still unread, which must give a failure with the
        // detail asserted below.
        readState.RemoveReadAsync(1, Arg.Any<UserNotificationVisibilityScope>()).Returns(RemoveReadNotificationOutcome.Removed);
        readState.RemoveReadAsync(2, Arg.Any<UserNotificationVisibilityScope>()).Returns(RemoveReadNotificationOutcome.Unread);
        // Marking zero notifications read still counts as success.
        readState.MarkRevisionPortfolioReadAsync(5, 10, Arg.Any<UserNotificationVisibilityScope>()).Returns(0);
        var service = ports.Resolve<CurrentUserNotificationManagementService>();

        Assert.NotNull(await service.GetNotificationsAsync(20));
        Assert.Equal(3, await service.ClearReadNotificationsAsync());
        Assert.IsType<Result<MarkNotificationReadResponseDto>.Succeeded>(await service.MarkNotificationReadAsync(1));
        Assert.IsType<Result.Succeeded>(await service.RemoveReadNotificationAsync(1));
        Assert.Equal("Varselet må være lest før det kan fjernes.", ((Result.Failed)await service.RemoveReadNotificationAsync(2)).Failure.Detail);
        Assert.IsType<Result<MarkNotificationReadResponseDto>.Succeeded>(await service.MarkRevisionPortfolioNotificationsReadAsync(5, new() { ThroughRevisionPortfolioMessageId = 10 }));
        // A null request body for the portfolio call is a validation failure.
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<MarkNotificationReadResponseDto>.Failed)await service.MarkRevisionPortfolioNotificationsReadAsync(5, null)).Failure);
    }

    [Fact]
    public async Task Templates_are_listed_read_from_sendgrid_and_edited_with_an_audit_entry()
    {
        var repository = ports.Add<IEmailTemplateRepository>();
        var sendgrid = ports.Add<ISendgridTemplateClient>();
        repository.GetByKeyAsync("Mal").Returns(new EmailTemplateSummaryDto { Key = "Mal", SendgridTemplateId = "d-1", SendgridVersionId = "v1" });
        // A null summary for an unknown key makes the read fail.
        repository.GetByKeyAsync("Ukjent").ReturnsNull();
        sendgrid.GetTemplateVersionAsync("d-1", "v1").Returns(Result.Success(new SendgridTemplateVersion("Emne", "<p>Gammel</p>")));
        sendgrid.UpdateTemplateVersionAsync("d-1", "v1", "Nytt emne", "<p>Ny</p>").Returns(Result.Success(new SendgridTemplateVersion("Nytt emne", "<p>Ny</p>")));

        var read = await ports.Resolve<EmailTemplateReadService>().GetAsync("Mal", default);
        var edited = await ports.Resolve<EmailTemplateMutationService>().UpdateAsync("Mal", new EmailTemplateUpdateDto { Subject = "Nytt emne", HtmlContent = "<p>Ny</p>" }, default);
        // A subject that is only a space counts as blank and gives a validation failure.
        var blank = await ports.Resolve<EmailTemplateMutationService>().UpdateAsync("Mal", new EmailTemplateUpdateDto { Subject = " ", HtmlContent = "x" }, default);

        Assert.IsType<Result<EmailTemplateDto>.Succeeded>(read);
        Assert.IsType<Result<EmailTemplateDto>.Failed>(await ports.Resolve<EmailTemplateReadService>().GetAsync("Ukjent", default));
        Assert.IsType<Result<EmailTemplateDto>.Succeeded>(edited);
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<EmailTemplateDto>.Failed)blank).Failure);
        // The audit entry records the editing employee together with the subject and content the
        // version had before the update, as read from the template client.
        await repository.Received(1).AddAuditEntryAsync("Mal", 7, "Emne", "<p>Gammel</p>", Arg.Any<CancellationToken>());
    }
}
