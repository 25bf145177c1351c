/*
 * Data shapes for admin diagnostics: an approval's core fields, its relations and identifier rows,
 * company and person results with their row lists, and integrity issue rows. The types hold data
 * only and have no behavior. The two result types each pair a summary object with a warning list.
 * Non-nullable strings start as empty strings and lists start empty, so a freshly built object has
 * no nulls in those members, while nullable members can stay null.
 */
namespace CertAdmin.Application.Features.Admin;

/// <summary>
/// One flat object holds both the product-side and the person-side fields. IsProductApproval and
/// IsPersonApproval are separate stored flags. Nearly every field after the identity block is
/// nullable, so a field with no value stays null rather than becoming zero or empty.
/// </summary>
public class ApprovalDiagnosticsCoreDto
{
    public int ApprovalId { get; set; }
    public string Discriminator { get; set; } = string.Empty;
    public string ApprovalTypeCode { get; set; } = string.Empty;

    public string ApprovalNumber { get; set; } = string.Empty;
    public string ApprovalCode { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The status id is a plain int and is 0 when unset, while the name can be null, so an id can
    /// be present without a resolved name.
    /// </summary>
    public int ApprovalStatusId { get; set; }
    public string? ApprovalStatusName { get; set; }

    public DateTime? ApplicationDate { get; set; }
    public DateTime? IssuedDate { get; set; }
    public DateTime? ValidToDate { get; set; }
    public DateTime? RevisedDate { get; set; }
    public DateTime? CorrectedDate { get; set; }

    /// <summary>
    /// Each role is an id and a display name kept as separate nullable fields, so either can be
    /// null without the other.
    /// </summary>
    public int? HolderId { get; set; }
    public string? HolderName { get; set; }

    public int? IssuerId { get; set; }
    public string? IssuerName { get; set; }

    public int? ApprovalOfficerId { get; set; }
    public string? ApprovalOfficerName { get; set; }

    public int? HeadOfResearchId { get; set; }
    public string? HeadOfResearchName { get; set; }

    public int? RevisionOfficerId { get; set; }
    public string? RevisionOfficerName { get; set; }

    public bool IsProductApproval { get; set; }
    public bool IsPersonApproval { get; set; }

    public int? HolderContactId { get; set; }
    public string? HolderContactName { get; set; }
    /// <summary>
    /// A three-state flag: true, false, or null when no answer was set.
    /// </summary>
    public bool? HolderContactLinkedToHolderCompany { get; set; }

    public bool? UnderRevision { get; set; }

    /// <summary>
    /// These counts are nullable, so null is kept apart from a real count of zero.
    /// </summary>
    public int? ProductCount { get; set; }
    public int? DistinctManufacturerCount { get; set; }
    public int? ProductGroupCount { get; set; }
    public int? ProductStandardCount { get; set; }
    public int? CprGroupCount { get; set; }
    public int? NobbCount { get; set; }
    public int? NrfCount { get; set; }
    public int? GtinCount { get; set; }

    public int? InitialProjectId { get; set; }
    public string? InitialProjectNumber { get; set; }
    public int? ControlProjectId { get; set; }
    public string? ControlProjectNumber { get; set; }

    public int? CertifiedPersonId { get; set; }
    public string? CertifiedPersonName { get; set; }

    public int? EmployerId { get; set; }
    public string? EmployerName { get; set; }

    public int? DisciplineId { get; set; }
    public string? DisciplineName { get; set; }

    public int? StandardId { get; set; }
    public string? StandardName { get; set; }

    public int? LevelId { get; set; }
    public string? LevelName { get; set; }

    public int? ScopeCount { get; set; }
}

/// <summary>
/// IsSelfLink is a stored flag set by whoever fills the object. It is not computed here from
/// MainApprovalId and RelatedApprovalId.
/// </summary>
public class ApprovalDiagnosticsRelationDto
{
    public int RelationId { get; set; }
    public int MainApprovalId { get; set; }
    public int RelatedApprovalId { get; set; }

    /// <summary>
    /// RelationType always holds a string, empty by default, while the related approval's details
    /// below may all be null.
    /// </summary>
    public string RelationType { get; set; } = string.Empty;

    public string? RelatedApprovalTypeCode { get; set; }
    public string? RelatedApprovalNumber { get; set; }
    public string? RelatedApprovalCode { get; set; }
    public string? RelatedApprovalName { get; set; }

    public bool IsSelfLink { get; set; }

    /// <summary>
    /// Nullable, so a relation can carry no active state at all rather than false.
    /// </summary>
    public bool? IsActive { get; set; }
    public string? Comment { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? CreatedBy { get; set; }
}

/// <summary>
/// The two duplicate flags are independent booleans, so a single row can be marked as both kinds of
/// duplicate.
/// </summary>
public class ApprovalIdentifierRowDto
{
    public string TagType { get; set; } = string.Empty;
    public string TagNumber { get; set; } = string.Empty;
    public int TagId { get; set; }
    public bool IsDuplicateTagRecordNumber { get; set; }
    public bool IsDuplicateSemanticLink { get; set; }
}

/// <summary>
/// Summary starts as a new empty summary and Warnings as an empty list, so callers can add to them
/// without null checks.
/// </summary>
public class CompanyDiagnosticsResultDto
{
    public CompanyDiagnosticsSummaryDto Summary { get; set; } = new();
    public List<ApprovalDiagnosticsWarningDto> Warnings { get; set; } = new();
}

public class CompanyDiagnosticsSummaryDto
{
    public int CompanyId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? OrgNumber { get; set; }
    public string? CustomerNumber { get; set; }
    public bool IsActive { get; set; }
    public int? ParentId { get; set; }
    public string? ParentName { get; set; }
    public string? PrimaryAddressDisplay { get; set; }

    /// <summary>
    /// Unlike the approval counts, these counts are plain ints that default to 0, so an unset count
    /// reads as zero.
    /// </summary>
    public int HolderApprovalCount { get; set; }
    public int ManufacturerUsageCount { get; set; }
    public int CompanyContactCount { get; set; }
    public int PersonApprovalEmployerCount { get; set; }
    public int HolderContactMismatchCount { get; set; }
    public int InactiveCompanyWithActiveApprovalCount { get; set; }
}

public class CompanyHeldApprovalRowDto
{
    public string Discriminator { get; set; } = string.Empty;
    public string ApprovalTypeCode { get; set; } = string.Empty;
    public int ApprovalId { get; set; }
    public string ApprovalNumber { get; set; } = string.Empty;
    public string ApprovalCode { get; set; } = string.Empty;
    public string ApprovalName { get; set; } = string.Empty;
    public int ApprovalStatusId { get; set; }
    public string? ApprovalStatusName { get; set; }
    public DateTime? ValidToDate { get; set; }
    /// <summary>
    /// IsLikelyActive is a stored value, not derived here from ValidToDate or the status fields.
    /// </summary>
    public bool IsLikelyActive { get; set; }
    public int? HolderContactId { get; set; }
    public string? HolderContactName { get; set; }
    /// <summary>
    /// A plain bool, so unlike HolderContactLinkedToHolderCompany on the core approval shape it has
    /// no null state.
    /// </summary>
    public bool HolderContactMismatch { get; set; }
}

public class CompanyManufacturerUsageRowDto
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public int ProductApprovalId { get; set; }
    public string ApprovalTypeCode { get; set; } = string.Empty;
    public string ApprovalNumber { get; set; } = string.Empty;
    public string ApprovalCode { get; set; } = string.Empty;
    public string ApprovalName { get; set; } = string.Empty;
    public int ManufacturerCompanyId { get; set; }
    public string ManufacturerCompanyName { get; set; } = string.Empty;
}

public class CompanyContactRowDto
{
    public int CompanyPersonId { get; set; }
    public int CompanyId { get; set; }
    public string CompanyName { get; set; } = string.Empty;
    public int PersonId { get; set; }
    public string PersonName { get; set; } = string.Empty;
    public string? PersonEmail { get; set; }
    public string? LinkEmail { get; set; }
    /// <summary>
    /// RoleNames starts as an empty list, so a contact with no roles has an empty list rather than
    /// null.
    /// </summary>
    public List<string> RoleNames { get; set; } = new();
}

public class PersonDiagnosticsResultDto
{
    public PersonDiagnosticsSummaryDto Summary { get; set; } = new();
    public List<ApprovalDiagnosticsWarningDto> Warnings { get; set; } = new();
}

public class PersonApprovalUsageRowDto
{
    /// <summary>
    /// UsageType is a free string with no fixed set of values in this type.
    /// </summary>
    public string UsageType { get; set; } = string.Empty;
    public string Discriminator { get; set; } = string.Empty;
    public string ApprovalTypeCode { get; set; } = string.Empty;
    public int ApprovalId { get; set; }
    public string ApprovalNumber { get; set; } = string.Empty;
    public string ApprovalCode { get; set; } = string.Empty;
    public string ApprovalName { get; set; } = string.Empty;
    public int ApprovalStatusId { get; set; }
    public string? ApprovalStatusName { get; set; }
    public DateTime? ValidToDate { get; set; }
}

public class PersonHolderContactUsageRowDto
{
    public int ProductApprovalId { get; set; }
    public string ApprovalTypeCode { get; set; } = string.Empty;
    public string ApprovalNumber { get; set; } = string.Empty;
    public string ApprovalCode { get; set; } = string.Empty;
    public string ApprovalName { get; set; } = string.Empty;
    /// <summary>
    /// The holder company id and name are nullable, so a row can exist without a holder company.
    /// </summary>
    public int? HolderCompanyId { get; set; }
    public string? HolderCompanyName { get; set; }
    public bool HolderContactMismatch { get; set; }
    public int ApprovalStatusId { get; set; }
    public string? ApprovalStatusName { get; set; }
    public DateTime? ValidToDate { get; set; }
}

public class PersonCompanyLinkRowDto
{
    public int CompanyPersonId { get; set; }
    public int CompanyId { get; set; }
    public string CompanyName { get; set; } = string.Empty;
    public string? CompanyOrgNumber { get; set; }
    public string? CompanyCustomerNumber { get; set; }
    public string? LinkEmail { get; set; }
}

public class IntegrityDiagnosticsSummaryDto
{
    /// <summary>
    /// A non-nullable DateTime, so an unset value reads as DateTime.MinValue rather than null.
    /// </summary>
    public DateTime GeneratedAtUtc { get; set; }
    public List<IntegrityIssueSummaryDto> Issues { get; set; } = new();
}

/// <summary>
/// One shared row shape for every issue type. IssueType, Key and Title always hold strings, and the
/// fields after them are nullable, so fields that do not fit a given issue can stay null.
/// </summary>
public class IntegrityIssueRowDto
{
    public string IssueType { get; set; } = string.Empty;
    public string Key { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Detail { get; set; }

    public string? TagType { get; set; }
    public string? Number { get; set; }
    public int? Count { get; set; }

    public int? ApprovalId { get; set; }
    public string? ApprovalCode { get; set; }
    public string? ApprovalName { get; set; }

    public int? RelatedApprovalId { get; set; }
    public string? RelatedApprovalCode { get; set; }

    public int? CompanyId { get; set; }
    public string? CompanyName { get; set; }

    public int? PersonId { get; set; }
    public string? PersonName { get; set; }

    public int? TagId { get; set; }
    public int? RelationId { get; set; }
}
