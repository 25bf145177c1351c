using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.EmailTemplateEditor;

/// <summary>
/// Represents a specific version of a SendGrid template.
/// </summary>
/// <param name="Subject">The subject line of the email.</param>
/// <param name="HtmlContent">The HTML content of the email.</param>
public sealed record SendgridTemplateVersion(string Subject, string HtmlContent);
