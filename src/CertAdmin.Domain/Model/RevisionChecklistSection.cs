/*
 * Links a section to its revision checklist; the null! default expects a real checklist to be
 * assigned before the property is read.
 */
namespace CertAdmin.Domain.Model;

public class RevisionChecklistSection
{
    public RevisionChecklist RevisionChecklist { get; set; } = null!;
}
