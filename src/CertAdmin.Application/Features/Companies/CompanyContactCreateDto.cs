using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Companies;

public class CompanyContactCreateDto
{
   /// <summary>
   /// With AllowEmptyStrings false, an empty or whitespace-only name also fails.
   /// </summary>
   [Required(AllowEmptyStrings = false, ErrorMessage= "Fornavn er obligatorisk")]
    public string FirstName { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage= "Etternavn er obligatorisk")]
    public string LastName { get; set; }
    public string? Phone { get; set; }
        
    /// <summary>
    /// DataType is a hint and does not check the format. Email carries no Required either.
    /// </summary>
    [DataType(DataType.EmailAddress)]
    public string Email { get; set; }
    public string? PrivateEmail { get; set; }
    public string? Comment { get; set; }

    /// <summary>
    /// Whether this person should automatically receive web login access.
    /// Non-editable webAccess values are still persisted as externally managed.
    /// </summary>
    public bool LogonAccess { get; set; }
}
