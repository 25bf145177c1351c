/*
 * Holds the new subject and HTML body that replace a template's content.
 */
namespace CertAdmin.Application.Features.EmailTemplateEditor
{
    public class EmailTemplateUpdateDto
    {
        public string Subject { get; set; }
        public string HtmlContent { get; set; }
    }
}
