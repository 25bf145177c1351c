using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// Rich create command for a company contact person.
/// Extends the classic create contract with optional shared contact
/// identity and private-email strategy.
/// </summary>
public sealed class CompanyContactCreateCommandDto
{
    /// <summary>
    /// Normal first name for the created or linked person.
    /// </summary>
    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string FirstName { get; set; } = null!;

    /// <summary>
    /// Normal last name for the created or linked person.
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

/// <summary>
/// Result shape for rich contact-create command.
/// </summary>
public sealed record CompanyContactCreateResult(
    CompanyContactCreateOutcome Outcome,
    int? PersonId = null,
    string? UserProvisioningEmail = null);
