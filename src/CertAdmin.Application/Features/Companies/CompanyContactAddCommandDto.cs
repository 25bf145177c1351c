using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// SPA add-contact payload with explicit PersonId linkage.
///
/// Extends the classic create fields with optional PersonId so the SPA workflow
/// can link an existing Person email match instead of always creating a new row.
/// </summary>
public sealed class CompanyContactAddCommandDto
{
    /// <summary>
    /// Optional existing person id from the email-check lookup.
    /// When set, the workflow persists a CompanyLink to an existing Person row.
    /// </summary>
    public int? PersonId { get; set; }

    /// <summary>
    /// Person-level first name.
    /// </summary>
    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string FirstName { get; set; } = null!;

    /// <summary>
    /// Person-level last name.
    /// </summary>
    [Required(AllowEmptyStrings = false, ErrorMessage = "Etternavn er obligatorisk")]
    public string LastName { get; set; } = null!;

    /// <summary>
    /// Optional telephone number.
    /// </summary>
    public string? Phone { get; set; }

    /// <summary>
    /// Optional mobile number.
    /// </summary>
    public string? Mobile { get; set; }

    /// <summary>
    /// Optional shared default email for Persons row.
    /// </summary>
    public string? PersonEmail { get; set; }

    /// <summary>
    /// Optional company-link-specific email override.
    /// </summary>
    public string? CompanyLinkEmail { get; set; }

    /// <summary>
    /// Optional private-email payload.
    /// </summary>
    public string? PrivateEmail { get; set; }

    /// <summary>
    /// Explicit private-email operation mode.
    /// </summary>
    public CompanyContactPrivateEmailOperation? PrivateEmailOperation { get; set; }

    /// <summary>
    /// Free-text remark entered by the user.
    /// </summary>
    public string? Comment { get; set; }

    /// <summary>
    /// Whether this person should automatically receive web login access.
    /// Non-editable webAccess values are still persisted as externally managed.
    /// </summary>
    public bool LogonAccess { get; set; }
}
