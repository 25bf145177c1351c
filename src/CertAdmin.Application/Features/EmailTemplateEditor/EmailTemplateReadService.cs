/*
 * Serves template data without changing anything. Lists and audit history come straight from the
 * repository. A single template is built from the stored mapping for its key plus the live subject
 * and HTML read from SendGrid.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.EmailTemplateEditor;

public sealed class EmailTemplateReadService
{
    private IEmailTemplateRepository repository;
    private ISendgridTemplateClient sendgridTemplateClient;

    public EmailTemplateReadService(
        IEmailTemplateRepository repository,
        ISendgridTemplateClient sendgridTemplateClient)
    {
        this.repository = repository;
        this.sendgridTemplateClient = sendgridTemplateClient;
    }

    /// <summary>
    /// Makes no SendGrid call, so the summaries carry only the stored mapping data and no content.
    /// </summary>
    public Task<List<EmailTemplateSummaryDto>> ListAsync(CancellationToken cancellationToken = default)
    {
        return repository.GetAllAsync(cancellationToken);
    }

    /// <summary>
    /// Returns NotFound for an unknown key. A SendGrid read failure is passed on as a Failed of the
    /// DTO type with the same Failure.
    /// </summary>
    public async Task<Result<EmailTemplateDto>> GetAsync(string key, CancellationToken cancellationToken = default)
    {
        EmailTemplateSummaryDto? mapping = await repository.GetByKeyAsync(key, cancellationToken);
        if (mapping is null)
        {
            return Result.NotFound<EmailTemplateDto>($"Fant ikke e-postmal med nøkkel '{key}'.");
        }

        Result<SendgridTemplateVersion> versionResult = await sendgridTemplateClient.GetTemplateVersionAsync(
            mapping.SendgridTemplateId,
            mapping.SendgridVersionId,
            cancellationToken);

        if (versionResult is Result<SendgridTemplateVersion>.Failed failed)
        {
            return new Result<EmailTemplateDto>.Failed(failed.Failure);
        }

        SendgridTemplateVersion version = versionResult.Value;

        return Result.Success(new EmailTemplateDto
        {
            Key = mapping.Key,
            DisplayName = mapping.DisplayName,
            SendgridTemplateId = mapping.SendgridTemplateId,
            SendgridVersionId = mapping.SendgridVersionId,
            Subject = version.Subject,
            HtmlContent = version.HtmlContent,
        });
    }

    /// <summary>
    /// Does not check that the key exists; what an unknown key yields is decided by the repository.
    /// </summary>
    public Task<List<EmailTemplateAuditEntryDto>> GetAuditHistoryAsync(
        string key,
        CancellationToken cancellationToken = default)
    {
        return repository.GetAuditHistoryAsync(key, cancellationToken);
    }
}
