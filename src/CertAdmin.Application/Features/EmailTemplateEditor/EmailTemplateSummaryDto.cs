/*
 * Identifies an email template by key and display name, along with its Sendgrid template and
 * version identifiers.
 */
namespace CertAdmin.Application.Features.EmailTemplateEditor
{
    public class EmailTemplateSummaryDto
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string SendgridTemplateId { get; set; }
        public string SendgridVersionId { get; set; }
    }
}
