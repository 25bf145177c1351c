/*
 * Carries one audit record for an email template edit: who edited it, when, and the subject and
 * HTML it replaced.
 */
namespace CertAdmin.Application.Features.EmailTemplateEditor
{
    public class EmailTemplateAuditEntryDto
    {
        public string EditedByName { get; set; }
        public DateTime EditedAt { get; set; }
        public string PreviousSubject { get; set; }
        public string PreviousHtmlContent { get; set; }
    }
}
