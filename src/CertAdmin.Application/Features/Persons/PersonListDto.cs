/*
 * List row for a person with names, emails, company name, five counts and an Employee flag.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Persons;

public class PersonListDto
{
    public int? Id { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string? FirstName { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Etternavn er obligatorisk")]
    public string? LastName { get; set; }

    public string? Email { get; set; }
    public string? PrivateEmail { get; set; }
    public string? CompanyName { get; set; }

    /// <summary>
    /// The counts are plain ints defaulting to zero, so a row with no data set reads as having none
    /// of each.
    /// </summary>
    public int ProjectCount { get; set; }
    public int ControlProjectCount { get; set; }
    public int ProductApprovalCount { get; set; }
    public int ProductCount { get; set; }
    public int ContactCount { get; set; }
    public bool Employee { get; set; }

}
