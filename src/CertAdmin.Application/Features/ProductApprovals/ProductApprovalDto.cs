/*
 * Carries the full state of one product approval. It extends ApprovalDto with product-specific
 * dates, frequency and project links, revision flags, and related product, standard, CPR group and
 * NOBB/GTIN/NRF collections. ProductApprovalDetailsService returns it, and the identifier link
 * DTOs nest it. Every member is a mutable auto-property with no logic.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Domain.Utility;
using CertAdmin.Application.Features.FollowUps;
using CertAdmin.Application.Features.Persons;

namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalDto : ApprovalDto
{
    // Unique Product Approval Properties
    public DateTime? ArchievedDate { get; set; }
    public DateTime? CertificateExpirationDate { get; set; }
    public DateTime? ConfirmationSentDate { get; set; }
    public DateTime? ContractReceivedDate { get; set; }
    public DateTime? ContractSentDate { get; set; }
    public DateTime? CorrectedDate { get; set; }
    /// <summary>
    /// Frequencies, control project and holder contact each appear as an id plus an optional nested
    /// DTO. The nested object may be null even when the id is set.
    /// </summary>
    public int ControlFrequencyId { get; set; }
    public FollowUpFrequencyDto? ControlFrequency { get; set; }
    public int? ControlProjectId { get; set; }
    public ControlProjectDto? ControlProject { get; set; }
    public bool EnvironmentalDeclaration { get; set; }
    public int? HolderContactId { get; set; }
    public HolderContactSimpleDto? HolderContact { get; set; }
    public int InspectionFrequencyId { get; set; }
    public FollowUpFrequencyDto? InspectionFrequency { get; set; }
    public string? ProductStandardComment { get; set; }
    public bool UnderRevision { get; set; }
    public RenewalIntent? RenewalIntent { get; set; }
    public string? RevisionPortfolioComment { get; set; }
    

    // Relationship Collections
    public List<ProductGroupDto>? ProductGroups { get; set; }
    public List<ProductDto>? Products { get; set; }
    public List<ProductStandardDto>? ProductStandards { get; set; }

    // CPR Groups
    public List<CprGroupDto>? CprGroups { get; set; }

    // NOBB/GTIN/NRF
    public List<NobbDto>? Nobbs { get; set; }
    public List<GtinDto>? Gtins { get; set; }
    public List<NrfDto>? Nrfs { get; set; }

    // Counts
    public int NobbCount { get; set; }
    public int GtinCount { get; set; }
    public int NrfCount { get; set; }
}
