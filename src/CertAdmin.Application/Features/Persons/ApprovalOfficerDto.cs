/*
 * Carries an approval officer's optional Id and first and last names; validation rejects either
 * name when null, empty or whitespace.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Persons;

public class ApprovalOfficerDto
{
    public int? Id { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string? FirstName { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Etternavn er obligatorisk")]
    public string? LastName { get; set; }
}
