/*
 * Extends the template summary with the subject line and HTML body.
 */
namespace CertAdmin.Application.Features.EmailTemplateEditor
{
    public class EmailTemplateDto : EmailTemplateSummaryDto
    {
        public string Subject { get; set; }
        public string HtmlContent { get; set; }
    }
}
