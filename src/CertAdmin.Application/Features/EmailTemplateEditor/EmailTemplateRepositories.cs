/*
 * Holds two contracts for editing email templates. The local repository keeps template summaries
 * by key and their audit history. The Sendgrid template client reads and updates template
 * versions, and both of its calls return a Result. Every cancellation token is optional.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.EmailTemplateEditor;

public interface IEmailTemplateRepository
{
    Task<List<EmailTemplateSummaryDto>> GetAllAsync(CancellationToken cancellationToken = default);

    Task<EmailTemplateSummaryDto> GetByKeyAsync(string key, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the previous subject and HTML together with the editing employee's id, so each audit
    /// entry holds the template content as it was before the edit.
    /// </summary>
    Task AddAuditEntryAsync(
        string key,
        int editedByEmployeeId,
        string previousSubject,
        string previousHtmlContent,
        CancellationToken cancellationToken = default);

    Task<List<EmailTemplateAuditEntryDto>> GetAuditHistoryAsync(
        string key,
        CancellationToken cancellationToken = default);
}

public interface ISendgridTemplateClient
{
    Task<Result<SendgridTemplateVersion>> GetTemplateVersionAsync(
        string templateId,
        string versionId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// A version is addressed by template id plus version id, and the subject and HTML are always
    /// sent together.
    /// </summary>
    Task<Result<SendgridTemplateVersion>> UpdateTemplateVersionAsync(
        string templateId,
        string versionId,
        string subject,
        string htmlContent,
        CancellationToken cancellationToken = default);
}
