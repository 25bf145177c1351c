/*
 * Full view of one person, with company data, contact fields, an access flag and the approvals the
 * person takes part in.
 */
using CertAdmin.Application.Features.Companies;
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Features.ProductApprovals;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Persons;

public class PersonDetailsDto
{
    public int? Id { get; set; }

    public int? CompanyId { get; set; }
    public CompanyDto? Company { get; set; }
    /// <summary>
    /// Companies is a list separate from the single Company and CompanyId, and may be null.
    /// </summary>
    public List<CompanyDto>? Companies { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string? FirstName { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Etternavn er obligatorisk")]
    public string? LastName { get; set; }

    public string? Phone { get; set; }
    public string? Mobile { get; set; }
    public string? Email { get; set; }
    public string? PrivateEmail { get; set; }
    public string? Comment { get; set; }

    public string? Discriminator { get; set; }

    public string? Name { get; set; }
    public bool LogonAccess { get; set; }

    /// <summary>
    /// Both lists start empty rather than null, so readers can enumerate them without a null check,
    /// unlike CertifiedPersonDto, where they start as null!.
    /// </summary>
    public List<ApprovalDto> ApprovalOfficerForApprovals { get; set; } = new();
    public List<ProductApprovalDto> ContactForProductApprovals { get; set; } = new();

}
