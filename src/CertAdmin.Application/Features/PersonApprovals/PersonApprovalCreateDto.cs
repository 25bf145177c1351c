/*
 * Carries the input for creating a person approval, with the person's own fields and the
 * approval's fields in one flat object. Number is required by DataAnnotations validation.
 * IssuerId, ApprovalStatusId and ApprovalDisciplineId also carry JsonRequired, so a JSON body that
 * leaves one out fails deserialization instead of silently binding 0. Required alone would never
 * catch that, because an int is never null. The remaining fields are optional and bind as null, or
 * as false for the Publish flags.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.PersonApprovals;

public class PersonApprovalCreateDto
{
    // Person data

    public string? BirthDate { get; set; }

    public string? Address { get; set; }

    public string? ZipCode { get; set; }

    public string? City { get; set; }

    /// <summary>
    /// The Publish flags default to false when the JSON body omits them.
    /// </summary>
    public bool PublishCity { get; set; }

    public int? CountryId { get; set; }

    public string? FirstName { get; set; }

    public string? LastName { get; set; }

    public string? Phone { get; set; }

    public bool PublishPhone { get; set; }

    public string? Mobile { get; set; }

    public bool PublishMobile { get; set; }

    public string? Fax { get; set; }

    public string? Email { get; set; }

    public string? PrivateEmail { get; set; }

    public bool PublishEmail { get; set; }

    public string? Name { get; set; }

    public string? PrefPhone { get; set; }

    // Person approval data

    public int? EmployerId { get; set; }

    public int? StandardId { get; set; }

    /// <summary>Approval number. Required.</summary>
    [Required]
    public string Number { get; set; } = null!;

    public string? Accredited { get; set; }

    /// <summary>Issuer company ID. Must be present.</summary>
    [Required]
    [JsonRequired]
    public int IssuerId { get; set; }

    /// <summary>Status id. Must be present.</summary>
    [Required]
    [JsonRequired]
    public int ApprovalStatusId { get; set; }

    public string? StatusChangedBy { get; set; }

    public DateTime? ApplicationDate { get; set; }

    public DateTime? IssuedDate { get; set; }

    public DateTime? ValidToDate { get; set; }

    public string? Comment { get; set; }

    /// <summary>List of scope IDs for this approval</summary>
    public List<int>? ScopeIds { get; set; }

    /// <summary>Discipline for the approval. Must be present.</summary>
    [Required]
    [JsonRequired]
    public int ApprovalDisciplineId { get; set; }
}
