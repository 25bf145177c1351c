/*
 * Tests the admin services through the composition root, with substituted repository and query
 * interfaces. It covers the additional email recipient service's create, update and delete
 * results. It also checks how the diagnostics service turns a lookup mode and a text value into
 * positional query arguments. Values that don't fit their mode are rejected before any query runs,
 * and identifier and integrity enum values are passed on as their names.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Admin;
using CertAdmin.Application.Features.AdminDiagnostics;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.Admin;

public class AdminServicesTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so the received-call checks see only the
    /// current test's calls.
    /// </summary>
    private readonly IAdditionalEmailRecipientRepository recipients = Substitute.For<IAdditionalEmailRecipientRepository>();
    private readonly IApprovalDiagnosticsQuery approvals = Substitute.For<IApprovalDiagnosticsQuery>();
    private readonly ICompanyDiagnosticsQuery companies = Substitute.For<ICompanyDiagnosticsQuery>();
    private readonly IPersonDiagnosticsQuery persons = Substitute.For<IPersonDiagnosticsQuery>();
    private readonly IIdentifierDiagnosticsQuery identifiers = Substitute.For<IIdentifierDiagnosticsQuery>();
    private readonly IIntegrityDiagnosticsQuery integrity = Substitute.For<IIntegrityDiagnosticsQuery>();

    /// <summary>
    /// Registers all six substitutes as singletons, so the resolved service uses the same objects
    /// that the tests configure and inspect.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(recipients).AddSingleton(approvals).AddSingleton(companies)
        .AddSingleton(persons).AddSingleton(identifiers).AddSingleton(integrity));

    [Fact]
    public async Task Recipients_are_added_changed_and_removed()
    {
        // Update and delete return true only for id 1 with these arguments; create is not set up
        // and is verified by the Received check below.
        recipients.UpdateAsync(1, "a@b.no", false, Arg.Any<CancellationToken>()).Returns(true);
        recipients.DeleteAsync(1, Arg.Any<CancellationToken>()).Returns(true);
        var service = Resolve<AdditionalEmailRecipientMutationService>();

        Assert.IsType<Result.Succeeded>(await service.CreateAsync(new CreateAdditionalEmailRecipientDto { Email = "a@b.no" }, default));
        Assert.IsType<Result.Succeeded>(await service.UpdateAsync(1, new UpdateAdditionalEmailRecipientDto { Email = "a@b.no", IsActive = false }, default));
        Assert.IsType<Result.Succeeded>(await service.DeleteAsync(1, default));
        await recipients.Received(1).CreateAsync("a@b.no", Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task A_recipient_needs_an_email_and_an_unknown_id_is_not_found()
    {
        var service = Resolve<AdditionalEmailRecipientMutationService>();

        // A blank email is rejected, and for ids with no setup the substitutes return false, which
        // the service reports as not found.
        var blank = (Result.Failed)await service.CreateAsync(new CreateAdditionalEmailRecipientDto { Email = " " }, default);
        var update = (Result.Failed)await service.UpdateAsync(2, new UpdateAdditionalEmailRecipientDto { Email = "a@b.no" }, default);
        var delete = (Result.Failed)await service.DeleteAsync(2, default);

        Assert.IsType<ResultFailure.ValidationFailure>(blank.Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(update.Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(delete.Failure);
        // Confirms that the blank email never reached the repository.
        await recipients.DidNotReceiveWithAnyArgs().CreateAsync(default!, default);
    }

    [Fact]
    public async Task Approval_lookups_put_the_value_in_the_argument_of_their_mode()
    {
        var service = Resolve<AdminDiagnosticsService>();

        // Id mode parses "42" into the first argument and passes the type code "TG" fourth; the
        // code and number modes put the text in the second and third argument and leave the rest
        // null.
        await service.GetApprovalDiagnosticsAsync(DiagnosticsApprovalLookupMode.Id, "42", "TG", default);
        await service.GetApprovalDiagnosticsAsync(DiagnosticsApprovalLookupMode.Code, "TG 42", null, default);
        await service.GetApprovalDiagnosticsAsync(DiagnosticsApprovalLookupMode.Number, "2024-1", null, default);

        await approvals.Received(1).GetApprovalDiagnosticsAsync(42, null, null, "TG", Arg.Any<CancellationToken>());
        await approvals.Received(1).GetApprovalDiagnosticsAsync(null, "TG 42", null, null, Arg.Any<CancellationToken>());
        await approvals.Received(1).GetApprovalDiagnosticsAsync(null, null, "2024-1", null, Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task Company_and_person_lookups_translate_their_modes()
    {
        var service = Resolve<AdminDiagnosticsService>();

        // The org number goes second and the customer number third; the person id is parsed to an
        // int, and the email goes second.
        Assert.IsType<Result<CompanyDiagnosticsResultDto>.Succeeded>(
            await service.GetCompanyDiagnosticsAsync(DiagnosticsCompanyLookupMode.OrgNumber, "987654321", default));
        await service.GetCompanyDiagnosticsAsync(DiagnosticsCompanyLookupMode.CustomerNumber, "K-1", default);
        await service.GetPersonDiagnosticsAsync(DiagnosticsPersonLookupMode.Id, "7", default);
        await service.GetPersonDiagnosticsAsync(DiagnosticsPersonLookupMode.Email, "p@x.no", default);

        await companies.Received(1).GetCompanyDiagnosticsAsync(null, "987654321", null, Arg.Any<CancellationToken>());
        await companies.Received(1).GetCompanyDiagnosticsAsync(null, null, "K-1", Arg.Any<CancellationToken>());
        await persons.Received(1).GetPersonDiagnosticsAsync(7, null, Arg.Any<CancellationToken>());
        await persons.Received(1).GetPersonDiagnosticsAsync(null, "p@x.no", Arg.Any<CancellationToken>());
    }

    [Fact]
    public async Task A_lookup_value_that_does_not_fit_its_mode_is_a_validation_failure()
    {
        var service = Resolve<AdminDiagnosticsService>();

        // "TG-1" does not parse as an id, "abc" is not a company id, and an empty email is
        // refused.
        var approval = await service.GetApprovalDiagnosticsAsync(DiagnosticsApprovalLookupMode.Id, "TG-1", null, default);
        var company = await service.GetCompanyDiagnosticsAsync(DiagnosticsCompanyLookupMode.Id, "abc", default);
        var person = await service.GetPersonDiagnosticsAsync(DiagnosticsPersonLookupMode.Email, "", default);

        Assert.Equal("ID må være et heltall.", Assert.IsType<Result<ApprovalDiagnosticsResultDto>.Failed>(approval).Failure.Detail);
        Assert.IsType<Result<CompanyDiagnosticsResultDto>.Failed>(company);
        Assert.IsType<Result<PersonDiagnosticsResultDto>.Failed>(person);
        // The approval and company queries receive no calls, so these failures stop before any
        // query runs.
        Assert.Empty(approvals.ReceivedCalls());
        Assert.Empty(companies.ReceivedCalls());
    }

    [Fact]
    public async Task Identifier_and_integrity_types_become_the_query_arguments()
    {
        var service = Resolve<AdminDiagnosticsService>();

        // The All identifier type becomes a null type filter, while Gtin and
        // PersonMultipleWorkEmails are passed on as their names.
        await service.GetIdentifierDiagnosticsAsync("123", DiagnosticsIdentifierType.All, default);
        // Approval id 9 and paging values 1 and 25 reach the query unchanged, next to the type's
        // name.
        await service.GetApprovalIdentifiersAsync(9, DiagnosticsIdentifierType.Gtin, 1, 25, null, default);
        await service.GetIntegrityIssuesAsync(IntegrityIssueType.PersonMultipleWorkEmails, 2, 25, null, null, null, 5, default);
        // Company contacts pass the id and paging values through unchanged.
        await service.GetCompanyContactsAsync(3, 1, 10, default);

        await identifiers.Received(1).GetIdentifierDiagnosticsAsync("123", null, Arg.Any<CancellationToken>());
        await approvals.Received(1).GetApprovalIdentifiersAsync(9, "Gtin", 1, 25, null, Arg.Any<CancellationToken>());
        await integrity.Received(1).GetIntegrityIssuesAsync("PersonMultipleWorkEmails", 2, 25, null, null, null, 5, Arg.Any<CancellationToken>());
        await companies.Received(1).GetCompanyContactsAsync(3, 1, 10, Arg.Any<CancellationToken>());
    }
}
