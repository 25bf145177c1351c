namespace CertAdmin.Application.Common.Contracts;

/// <summary>
/// An approval linked to a project, person or checklist, and the base of the product and person approval
/// DTOs. The caller's queries fill it; the notification runs read its id and number.
/// </summary>
public class ApprovalDto
{
    public int Id { get; set; }

    public string? Number { get; set; }
}
