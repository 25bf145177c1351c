/*
 * Input for updating a person. FirstName and LastName fail validation when null, empty or
 * whitespace-only. Email is also checked by PersonProvisioningMutationService, which rejects any
 * value containing a semicolon.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Persons;

public class PersonUpdateDto
{
    public int? CompanyId { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string FirstName { get; set; } = null!;

    [Required(AllowEmptyStrings = false, ErrorMessage = "Etternavn er obligatorisk")]
    public string LastName { get; set; } = null!;

    public string? Phone { get; set; }
    public string? Mobile { get; set; }
    public string? Email { get; set; }
    public string? PrivateEmail { get; set; }
    public string? Comment { get; set; }
    public bool LogonAccess { get; set; } = false;
}
