/*
 * Applies an email template edit in a fixed order. First it rejects a blank subject or HTML body.
 * Next it looks up the key's SendGrid template and version ids, resolves the signed-in employee,
 * and reads the current SendGrid version before overwriting that version with the new content. The
 * prior subject and HTML are captured before the update so they can be stored as an audit entry
 * afterwards. Any failure up to the update returns a failed Result before SendGrid is asked to
 * change anything. An audit failure after the update is only logged, so the caller still gets
 * success.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using Microsoft.Extensions.Logging;

namespace CertAdmin.Application.Features.EmailTemplateEditor;

public sealed partial class EmailTemplateMutationService
{
    private IEmailTemplateRepository repository;
    private ISendgridTemplateClient sendgridTemplateClient;
    private ICurrentEmployeeResolver currentEmployeeResolver;
    private ILogger<EmailTemplateMutationService> logger;

    public EmailTemplateMutationService(
        IEmailTemplateRepository repository,
        ISendgridTemplateClient sendgridTemplateClient,
        ICurrentEmployeeResolver currentEmployeeResolver,
        ILogger<EmailTemplateMutationService> logger)
    {
        this.repository = repository;
        this.sendgridTemplateClient = sendgridTemplateClient;
        this.currentEmployeeResolver = currentEmployeeResolver;
        this.logger = logger;
    }

    /// <summary>
    /// Returns ValidationFailed for a blank subject or body, NotFound for an unknown key, and
    /// Unauthorized when no active employee resolves. Resolver and SendGrid failures are passed
    /// through with their original Failure.
    /// </summary>
    public async Task<Result<EmailTemplateDto>> UpdateAsync(
        string key,
        EmailTemplateUpdateDto update,
        CancellationToken cancellationToken = default)
    {
        // A null update throws instead of producing a failed Result.
        ArgumentNullException.ThrowIfNull(update);

        // Whitespace-only text counts as blank. Subject is checked first, so when both are blank
        // only the subject message is returned.
        if (string.IsNullOrWhiteSpace(update.Subject))
        {
            return Result.ValidationFailed<EmailTemplateDto>("Emne må oppgis.");
        }

        if (string.IsNullOrWhiteSpace(update.HtmlContent))
        {
            return Result.ValidationFailed<EmailTemplateDto>("Innhold må oppgis.");
        }

        EmailTemplateSummaryDto? mapping = await repository.GetByKeyAsync(key, cancellationToken);
        if (mapping is null)
        {
            return Result.NotFound<EmailTemplateDto>($"Fant ikke e-postmal med nøkkel '{key}'.");
        }

        // A resolver failure is rewrapped as a Failed of the DTO type carrying the same Failure
        // object.
        Result<CurrentEmployeeResolution> resolutionResult = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        if (resolutionResult is Result<CurrentEmployeeResolution>.Failed resolutionFailure)
        {
            return new Result<EmailTemplateDto>.Failed(resolutionFailure.Failure);
        }

        // Resolution can succeed yet carry no employee; that case is reported as unauthorized
        // rather than as an error.
        CurrentEmployeeContext? currentEmployee = resolutionResult.Value.Employee;
        if (currentEmployee is null)
        {
            return Result.Unauthorized<EmailTemplateDto>("Innlogget bruker finnes ikke som aktiv ansatt.");
        }

        // Reading the version before updating it is the only point where the old subject and HTML
        // can still be captured for the audit row.
        Result<SendgridTemplateVersion> previousVersionResult = await sendgridTemplateClient.GetTemplateVersionAsync(
            mapping.SendgridTemplateId,
            mapping.SendgridVersionId,
            cancellationToken);

        if (previousVersionResult is Result<SendgridTemplateVersion>.Failed previousVersionFailure)
        {
            return new Result<EmailTemplateDto>.Failed(previousVersionFailure.Failure);
        }

        SendgridTemplateVersion previous = previousVersionResult.Value;

        Result<SendgridTemplateVersion> updateResult = await sendgridTemplateClient.UpdateTemplateVersionAsync(
            mapping.SendgridTemplateId,
            mapping.SendgridVersionId,
            update.Subject,
            update.HtmlContent,
            cancellationToken);

        if (updateResult is Result<SendgridTemplateVersion>.Failed updateFailure)
        {
            return new Result<EmailTemplateDto>.Failed(updateFailure.Failure);
        }

        // Previous vs new: AddAudit stores the previous {Subject, HtmlContent} from before this update.
        // Auditing should not fail after SendGrid already applied; log instead.
        await WriteAuditEntryAsync(key, currentEmployee.EmployeeId, previous);

        // Subject and HTML come from the version SendGrid returned after the update, not from the
        // request. The template and version ids come unchanged from the stored mapping.
        SendgridTemplateVersion current = updateResult.Value;

        return Result.Success(new EmailTemplateDto
        {
            Key = mapping.Key,
            DisplayName = mapping.DisplayName,
            SendgridTemplateId = mapping.SendgridTemplateId,
            SendgridVersionId = mapping.SendgridVersionId,
            Subject = current.Subject,
            HtmlContent = current.HtmlContent,
        });
    }

    /// <summary>
    /// Any exception from the audit write is logged and swallowed, so this method never fails the
    /// update that SendGrid has already applied.
    /// </summary>
    private async Task WriteAuditEntryAsync(string key, int employeeId, SendgridTemplateVersion previous)
    {
        try
        {
            // CancellationToken.None keeps a cancelled request from skipping the audit write once
            // the SendGrid change has been made.
            await repository.AddAuditEntryAsync(key, employeeId, previous.Subject, previous.HtmlContent, CancellationToken.None);
        }
        catch (Exception ex)
        {
            LogAuditEntryFailed(logger, ex, key, employeeId);
        }
    }

    /// <summary>
    /// Source-generated logging method; event id 2102 at Error level records the template key and
    /// employee id with the exception.
    /// </summary>
    [LoggerMessage(
        EventId = 2102,
        Level = LogLevel.Error,
        Message = "Email template {Key} was updated by employee {EmployeeId} but the audit entry could not be stored")]
    private static partial void LogAuditEntryFailed(ILogger logger, Exception exception, string key, int employeeId);
}
