/*
 * Input for creating a person: both names are required, Id and CompanyId may be null, and
 * LogonAccess defaults to false.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Persons;

public class PersonCreateDto
{
    public int? Id { get; set; }
    public int? CompanyId { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string? FirstName { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Etternavn er obligatorisk")]
    public string? LastName { get; set; }

    public string? Phone { get; set; }
    /// <summary>
    /// DataType(EmailAddress) only tags the kind of data; unlike EmailAddress, it adds no format
    /// check during validation.
    /// </summary>
    [DataType(DataType.EmailAddress)]
    public string? Email { get; set; }
    public string? PrivateEmail { get; set; }
    public string? Comment { get; set; }
    public bool LogonAccess { get; set; }
}
