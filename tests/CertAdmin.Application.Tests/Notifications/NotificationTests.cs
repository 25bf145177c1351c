/*
 * Tests the scheduled approval notification runs and the mail settings behind them. The
 * constructor grants every claim, makes the editor know no template so configured templates apply,
 * makes every send report Sent, and fixes the clock so date matches are exact. Product runs query
 * candidates per approval type at today plus the template's lead time, filter by product group,
 * mail each holder with copy recipients, and record renewal dates for renewal batches. Person runs
 * query per person template. Further tests cover the template resolver, test mails, the
 * delivery-mode policy and validation of mail options.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Runtime;
using CertAdmin.Application.Email;
using CertAdmin.Application.Features.EmailTemplateEditor;
using CertAdmin.Application.Features.Notifications;
using CertAdmin.Application.Features.PersonApprovals;
using CertAdmin.Application.Features.Persons;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;
using NSubstitute.ReturnsExtensions;

namespace CertAdmin.Application.Tests.Notifications;

public class NotificationTests
{
    /// <summary>
    /// A fixed day, so candidate queries can be matched on exact dates such as Today.AddMonths(6).
    /// </summary>
    private static readonly DateTime Today = new(2026, 12, 10);
    private readonly Ports ports = new();
    private readonly IExclusiveWorkClaim claims;
    private readonly IEmailTemplateRepository templates;
    private readonly ISendgridTemplateClient sendgrid;
    private readonly IEmailService email;
    private readonly IPersonCertificateEmailService personEmail;
    /// <summary>
    /// Both options objects start empty and are wrapped with Options.Create. Tests fill them after
    /// the constructor and before resolving a service.
    /// </summary>
    private readonly CertificateMailOptions productMail = new();
    private readonly PersonCertificateMailOptions personMail = new();

    public NotificationTests()
    {
        claims = ports.Add<IExclusiveWorkClaim>();
        templates = ports.Add<IEmailTemplateRepository>();
        sendgrid = ports.Add<ISendgridTemplateClient>();
        email = ports.Add<IEmailService>();
        personEmail = ports.Add<IPersonCertificateEmailService>();
        // Any claim name is granted with a disposable handle. A null handle is how a test says
        // another instance holds the claim.
        claims.TryClaimAsync(Arg.Any<string>()).Returns(Substitute.For<IAsyncDisposable>());
        // No editor template exists for any key, so the runs fall back to the configured subject
        // and template id.
        templates.GetByKeyAsync(Arg.Any<string>()).ReturnsNull();
        email.SendTemplateMailAsync(default!, default!, default!).ReturnsForAnyArgs(MailSendOutcome.Sent);
        personEmail.SendTemplateMailAsync(default!, default!, default!).ReturnsForAnyArgs(MailSendOutcome.Sent);
        // The clock reads seven hours into Today in UTC, so the runs see Today as the current
        // date.
        ports.With(Options.Create(productMail)).With(Options.Create(personMail))
            .With<TimeProvider>(new FakeTimeProvider(new DateTimeOffset(Today.AddHours(7), TimeSpan.Zero)));
    }

    /// <summary>
    /// Builds approval id with number PS-id and a holder contact derived from id. When parentGroup
    /// is given, it gets one product group 100 under that parent, which is what the sanitary group
    /// filter inspects.
    /// </summary>
    private static ProductApprovalDto Approval(int id, int? parentGroup = null, int? controlProjectId = null) => new()
    {
        Id = id, Number = $"PS-{id}", ControlProjectId = controlProjectId,
        HolderContact = new HolderContactSimpleDto { Email = $"kontakt{id}@firma.no", Name = "Kontakt" },
        ProductGroups = parentGroup is int g ? [new ProductGroupDto { Id = 100, ParentId = g }] : []
    };

    [Fact]
    public async Task The_product_run_mails_each_holder_in_the_batch_segment_with_copies_and_records_renewal_dates()
    {
        var candidates = ports.Add<IProductApprovalNotificationCandidateQuery>();
        var managers = ports.Add<IControlProjectManagerEmailQuery>();
        var state = ports.Add<IProductApprovalNotificationStateWriter>();
        // Only the sanitary renewal template is set, looking six months ahead. Its {0} is filled
        // with the approval number, so "PS-1" gives the subject "Fornyelse PS-1".
        productMail.Templates = new EmailTemplates { ProductCertificateSanitaryRenewal = new() { Subject = "Fornyelse {0}", TemplateId = "d-1", LeadTimeMonths = 6 } };
        // Group 1 is the sanitary root. Approval 1, under parent 1, qualifies and approval 2,
        // under parent 2, does not, which is why the count is 1.
        productMail.ProductGroupSchedules.SanitaryRootGroupIds = [1];
        // Copy recipients are filtered by approval type, so only the one listed for
        // ProductCertificate is copied.
        productMail.CcRecipients.SpecialRecipients = [new() { Email = "ps@sintef.no", ApprovalTypes = ["ProductCertificate"] }, new() { Email = "tg@sintef.no", ApprovalTypes = ["TechnicalApproval"] }];
        // The candidate query is matched at Today plus six months, the template's lead time.
        candidates.GetExpired(Today.AddMonths(6), ApprovalTypeId.ProductCertificate).Returns([Approval(1, parentGroup: 1, controlProjectId: 9), Approval(2, parentGroup: 2)]);

        Assert.Equal(1, await ports.Resolve<ProductApprovalNotificationProcessingService>().ProcessAsync(default));

        await email.Received(1).SendTemplateMailAsync("kontakt1@firma.no", "Kontakt",
            Arg.Is<EmailTemplateMessageOptions>(m => m.Subject == "Fornyelse PS-1" && m.TemplateId == "d-1" && m.CcMails.SequenceEqual(new[] { "ps@sintef.no" })), false, default);
        // Only the mailed approval's id is recorded as renewal-notified.
        await state.Received(1).SetRenewalSentDatesAsync(Arg.Is<IReadOnlyCollection<int>>(ids => ids.Single() == 1), Arg.Any<DateTime>());
        // Approval 1 has control project 9, yet a renewal batch does no manager lookup.
        await managers.DidNotReceiveWithAnyArgs().GetByProjectIdsAsync(default!);
    }

    [Fact]
    public async Task A_today_batch_copies_the_control_project_manager_and_records_no_renewal_date()
    {
        var candidates = ports.Add<IProductApprovalNotificationCandidateQuery>();
        var managers = ports.Add<IControlProjectManagerEmailQuery>();
        var state = ports.Add<IProductApprovalNotificationStateWriter>();
        // CprCertificate is disabled, so only the Today template runs, and its query is matched at
        // Today with no lead time.
        productMail.Templates = new EmailTemplates { CprCertificateToday = new() { Subject = "Utløpt {0}", TemplateId = "d-2" }, CprCertificate = new() { Enable = false, TemplateId = "d-3" } };
        candidates.GetExpired(Today, ApprovalTypeId.CprCertificate).Returns([Approval(3, controlProjectId: 9)]);
        // The manager of control project 9 becomes the only copy recipient.
        managers.GetByProjectIdsAsync(Arg.Any<IReadOnlyCollection<int>>()).Returns(new Dictionary<int, string> { [9] = "pl@sintef.no" });

        Assert.Equal(1, await ports.Resolve<ProductApprovalNotificationProcessingService>().ProcessAsync(default));

        await email.Received(1).SendTemplateMailAsync("kontakt3@firma.no", "Kontakt", Arg.Is<EmailTemplateMessageOptions>(m => m.CcMails.Single() == "pl@sintef.no"), false, default);
        // A batch on the expiry day records no renewal date.
        await state.DidNotReceiveWithAnyArgs().SetRenewalSentDatesAsync(default!, default);
    }

    [Fact]
    public async Task No_run_starts_while_another_instance_holds_the_claim()
    {
        var candidates = ports.Add<IProductApprovalNotificationCandidateQuery>();
        // These ports are added only so both services can be resolved. Neither run gets far enough
        // to use them.
        ports.Add<IPersonApprovalNotificationQuery>();
        ports.Add<IControlProjectManagerEmailQuery>();
        ports.Add<IProductApprovalNotificationStateWriter>();
        // With a null handle, both runs stop before querying and return 0.
        claims.TryClaimAsync(Arg.Any<string>()).ReturnsNull();

        Assert.Equal(0, await ports.Resolve<ProductApprovalNotificationProcessingService>().ProcessAsync(default));
        Assert.Equal(0, await ports.Resolve<PersonApprovalNotificationProcessingService>().ProcessAsync(default));
        Assert.Empty(candidates.ReceivedCalls());
    }

    [Fact]
    public async Task The_person_run_looks_each_template_lead_time_ahead()
    {
        var query = ports.Add<IPersonApprovalNotificationQuery>();
        // RenewalReminder looks three months ahead. MissingInvoiceNotification has no lead time
        // and is queried at Today.
        personMail.Templates = new PersonEmailTemplates
        {
            RenewalReminder = new() { Subject = "Fornyelse {0}", TemplateId = "d-4", LeadTimeMonths = 3 },
            MissingInvoiceNotification = new() { TemplateId = "d-5" },
        };
        // The second argument is matched as null. The mail goes to the certified person, with the
        // number in the subject.
        query.GetPersonApprovalsByValidToDateAsync(Today.AddMonths(3), null).Returns(
            [new PersonApprovalDto { Number = "RA-1", CertifiedPerson = new CertifiedPersonDto { Email = "per@firma.no", Name = "Per" } }]);
        query.GetPersonApprovalsWithMissingInvoiceAsync(Today, null).Returns([]);

        Assert.Equal(1, await ports.Resolve<PersonApprovalNotificationProcessingService>().ProcessAsync(default));

        await personEmail.Received(1).SendTemplateMailAsync("per@firma.no", "Per", Arg.Is<EmailTemplateMessageOptions>(m => m.Subject == "Fornyelse RA-1"), false, default);
        // The missing-invoice query runs as well, even though it finds no approvals.
        await query.Received(1).GetPersonApprovalsWithMissingInvoiceAsync(Today, null);
    }

    [Fact]
    public async Task The_resolver_prefers_the_editor_template_and_falls_back_to_the_configured_one()
    {
        // The editor template is stored under CprCertificateRenewal while ResolveAsync is asked
        // for CprCertificate. So the resolver maps a mail type to its editor key before the
        // lookup.
        templates.GetByKeyAsync("CprCertificateRenewal").Returns(new EmailTemplateSummaryDto { SendgridTemplateId = "d-9", SendgridVersionId = "v" });
        sendgrid.GetTemplateVersionAsync("d-9", "v").Returns(Result.Success(new SendgridTemplateVersion("Fra editoren", "<p/>")));
        var resolver = ports.Resolve<NotificationEmailTemplateResolver>();

        var edited = await resolver.ResolveAsync("CprCertificate", "Konfigurert", "d-1", default);
        // This mail type's key has no editor template, because the constructor's null stub
        // applies. The configured subject and id come back instead.
        var configured = await resolver.ResolveAsync("CprCertificateReminder", "Konfigurert", "d-1", default);

        Assert.Equal(("Fra editoren", "d-9"), (edited!.Subject, edited.TemplateId));
        Assert.Equal(("Konfigurert", "d-1"), (configured!.Subject, configured.TemplateId));
        // An unknown type with no configured subject or id resolves to null.
        Assert.Null(await resolver.ResolveAsync("Ukjent", null, null, default));
    }

    [Fact]
    public async Task Test_mails_go_to_the_given_address_and_refuse_unknown_types()
    {
        // Only CprCertificate is configured. CprCertificateToday is requested but has no template,
        // so it is left out of the result rather than failing the call.
        productMail.Templates = new EmailTemplates { CprCertificate = new() { Subject = "Test {0}", TemplateId = "d-1" } };
        personMail.Templates = new PersonEmailTemplates { ExpiredNotification = new() { TemplateId = "d-2" } };
        var service = ports.Resolve<ApprovalTestMailService>();

        var product = Assert.IsType<Result<Dictionary<string, MailSendOutcome>>.Succeeded>(await service.SendProductTestMailsAsync("meg@sintef.no", ["CprCertificate", "CprCertificateToday"], default)).Value;
        // Null mail types give one entry per configured person template, and only
        // ExpiredNotification is configured.
        var person = Assert.IsType<Result<Dictionary<string, MailSendOutcome>>.Succeeded>(await service.SendPersonTestMailsAsync("meg@sintef.no", null, default)).Value;
        // A name that is no mail type at all fails the whole call and is listed in the detail.
        var unknown = (Result<Dictionary<string, MailSendOutcome>>.Failed)await service.SendProductTestMailsAsync("meg@sintef.no", ["Ukjent"], default);

        Assert.Equal(["CprCertificate"], product.Keys);
        Assert.Equal(["ExpiredNotification"], person.Keys);
        Assert.StartsWith("Invalid mail type(s): Ukjent.", unknown.Failure.Detail);
        // Test mails use the given address as both recipient and name, the fixed number TEST-0000
        // in the subject, and true for the flag the scheduled runs pass as false.
        await email.Received(1).SendTemplateMailAsync("meg@sintef.no", "meg@sintef.no", Arg.Is<EmailTemplateMessageOptions>(m => m.Subject == "Test TEST-0000"), true, default);
    }

    [Fact]
    public void Live_mail_is_refused_outside_production_and_override_needs_recipients()
    {
        var environment = Substitute.For<IApplicationEnvironment>();
        environment.EnvironmentName.Returns("Test");
        // Builds a policy from a delivery string and an override list against the substitute
        // environment, then reads the mode it settles on.
        MailDeliveryMode ModeOf(string delivery, params string[] overrides) => new MailDeliveryPolicy(
            Options.Create(new MailSharedOptions { Delivery = delivery, OverrideRecipientMails = [.. overrides] }), environment, NullLogger<MailDeliveryPolicy>.Instance).Mode;

        // Outside production, Live is downgraded to LogOnly.
        Assert.Equal(MailDeliveryMode.LogOnly, ModeOf("Live"));
        // An override list with no valid address also falls back to LogOnly.
        Assert.Equal(MailDeliveryMode.LogOnly, ModeOf("Override", "ikke en adresse"));
        // The delivery name is matched case-insensitively, and a valid address enables Override.
        Assert.Equal(MailDeliveryMode.Override, ModeOf("override", "test@sintef.no"));
        // Only after the environment reports production is Live kept.
        environment.IsProduction().Returns(true);
        Assert.Equal(MailDeliveryMode.Live, ModeOf("Live"));
    }

    [Fact]
    public void Mail_options_are_refused_when_read_if_a_configured_mail_type_has_no_or_a_negative_lead_time()
    {
        // Building the provider succeeds despite the bad settings, because validation runs when
        // Value is first read. TechnicalApprovalReminder gets a template id but no lead time, and
        // RenewalReminder gets a negative lead time.
        var provider = new ServiceCollection().AddApplication()
            .Configure<CertificateMailOptions>(o => o.Templates.TechnicalApprovalReminder = new() { TemplateId = "d-1" })
            .Configure<PersonCertificateMailOptions>(o => o.Templates.RenewalReminder = new() { LeadTimeMonths = -1 })
            .BuildServiceProvider();

        var product = Assert.Throws<OptionsValidationException>(() => provider.GetRequiredService<IOptions<CertificateMailOptions>>().Value);
        var person = Assert.Throws<OptionsValidationException>(() => provider.GetRequiredService<IOptions<PersonCertificateMailOptions>>().Value);

        // Each options type gives exactly one failure, naming the configuration path and the
        // problem.
        Assert.StartsWith("CertMail:Templates:TechnicalApprovalReminder:LeadTimeMonths is missing.", product.Failures.Single());
        Assert.StartsWith("PersonCertMail:Templates:RenewalReminder:LeadTimeMonths is -1.", person.Failures.Single());
    }
}
