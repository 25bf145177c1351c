using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// Edit DTO bound to CompanyLinks + Persons.
///
/// CompanyId + PersonId are the composite key required to disambiguate the
/// edit when a single person has links to multiple companies.
/// </summary>
public sealed class CompanyContactEditDto
{
    public int CompanyId { get; set; }
    public int PersonId { get; set; }

    /// <summary>
    /// Unlike CompanyContactEditCommandDto, the names here carry no Required, so attribute
    /// validation lets empty or missing names through.
    /// </summary>
    public string FirstName { get; set; } = null!;

    public string LastName { get; set; } = null!;

    public string? Phone { get; set; }

    public string? Mobile { get; set; }

    /// <summary>
    /// The shared "person email" — the value stored in `Persons.Email`.
    /// </summary>
    public string? PersonEmail { get; set; }

    /// <summary>
    /// A plain value here. The edit command pairs it with a PrivateEmailOperation that says what to
    /// do with it.
    /// </summary>
    public string? PrivateEmail { get; set; }

    /// <summary>
    /// Belongs to this company link, so it can differ between the companies one person is linked
    /// to. PersonEmail is the value they share.
    /// </summary>
    public string? CompanyLinkEmail { get; set; }

    public string? Comment { get; set; }

    /// <summary>
    /// Whether this person should automatically receive web login access.
    /// Non-editable webAccess values are still persisted as externally managed.
    /// </summary>
    public bool LogonAccess { get; set; }
}

/// <summary>
/// Rich edit command for CompanyLinks + Persons.
/// Extends the classic edit fields with optional private-email operation handling.
/// </summary>
public sealed class CompanyContactEditCommandDto
{
    /// <summary>
    /// Normal first name to store against the contact person.
    /// </summary>
    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string FirstName { get; set; } = null!;

    /// <summary>
    /// Normal last name to store against the contact person.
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
