/*
 * Person form model with required names, optional contact fields, publish flags for phone, mobile
 * and email, and the approvals the person takes part in.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Features.ProductApprovals;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Persons;

public class PersonDto
{
    public int? Id { get; set; }
    public int? CompanyId { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Fornavn er obligatorisk")]
    public string? FirstName { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Etternavn er obligatorisk")]
    public string? LastName { get; set; }
    public string? Phone { get; set; }
    /// <summary>
    /// PublishPhone, PublishMobile and PublishEmail default to false, so a new instance marks
    /// nothing for publishing.
    /// </summary>
    public bool PublishPhone { get; set; }
    public string? Mobile { get; set; }
    public bool PublishMobile { get; set; }
    public string? Fax { get; set; }
    public string? Email { get; set; }
    public bool PublishEmail { get; set; }
    public string? Comment { get; set; }

    public string? Discriminator { get; set; }

    public string? Name { get; set; }
    public string? PrefPhone { get; set; }

    public bool LogonAccess { get; set; }

    /// <summary>
    /// Unlike in PersonDetailsDto, both lists are nullable and start null, so callers must check
    /// before enumerating.
    /// </summary>
    public List<ApprovalDto>? ApprovalOfficerForApprovals { get; set; }
    public List<ProductApprovalDto>? ContactForProductApprovals { get; set; }
}
