using CertAdmin.Application.Email;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>
/// Refuses mail options, when they are read, whose configured mail types have no lead time or a negative one
/// (see <see cref="NotificationLeadTimeValidation"/>).
/// </summary>
public sealed class NotificationLeadTimeOptionsValidation :
    IValidateOptions<CertificateMailOptions>,
    IValidateOptions<PersonCertificateMailOptions>
{
    public ValidateOptionsResult Validate(string? name, CertificateMailOptions options) =>
        ToResult(NotificationLeadTimeValidation.Validate(options.Templates).ToList());

    public ValidateOptionsResult Validate(string? name, PersonCertificateMailOptions options) =>
        ToResult(NotificationLeadTimeValidation.Validate(options.Templates).ToList());

    private static ValidateOptionsResult ToResult(List<string> problems) =>
        problems.Count == 0 ? ValidateOptionsResult.Success : ValidateOptionsResult.Fail(problems);
}
