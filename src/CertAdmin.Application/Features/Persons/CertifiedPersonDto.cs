/*
 * Describes a person with contact and address data, a country, company links, four publish flags
 * and two approval lists.
 */
using CertAdmin.Application.Features.Addresses;
using CertAdmin.Application.Features.Companies;
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.Persons;

public class CertifiedPersonDto
{
    public int Id { get; set; }

    public string? Address { get; set; }
    public string? ZipCode { get; set; }
    public string? City { get; set; }
    public DateTime? BirthDate { get; set; }
    public string? Comment { get; set; }

    public int? CountryId { get; set; }
    public CountryDto? Country { get; set; }

    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Phone { get; set; }
    public string? Mobile { get; set; }
    public string? Email { get; set; }
    public string? PrivateEmail { get; set; }
    public string? Name { get; set; }
    public string? Fax { get; set; }
    public string? PrefPhone { get; set; }

    public int? CompanyId { get; set; }
    /// <summary>
    /// ContactForCompanies holds per-company links, each with its own Email, separate from the
    /// single CompanyId and Company pair.
    /// </summary>
    public IList<CompanyPersonDto>? ContactForCompanies { get; set; }
    public CompanyDto? Company { get; set; }
    /// <summary>
    /// The Publish flags default to false, so with nothing set, none of city, email, mobile or
    /// phone is marked for publishing.
    /// </summary>
    public bool PublishCity { get; set; }
    public bool PublishEmail { get; set; }
    public bool PublishMobile { get; set; }
    public bool PublishPhone { get; set; }

    /// <summary>
    /// The null! initializers only silence nullable warnings; Discriminator and both lists stay
    /// null until something assigns them.
    /// </summary>
    public string Discriminator { get; set; } = null!;

    public List<ApprovalDto> ApprovalOfficerForApprovals { get; set; } = null!;
    public List<ProductApprovalDto> ContactForProductApprovals { get; set; } = null!;
}
