namespace CertAdmin.Application.Features.Admin;

public class ApprovalDiagnosticsResultDto
{
    public ApprovalDiagnosticsCoreDto Core { get; set; } = new();
    public List<ApprovalDiagnosticsRelationDto> Relations { get; set; } = new();
    public List<ApprovalDiagnosticsWarningDto> Warnings { get; set; } = new();
}

/// <summary>A finding of the diagnostics queries; the caller's queries fill it.</summary>
public class ApprovalDiagnosticsWarningDto;

/// <summary>The person found by a person lookup; the caller's queries fill it.</summary>
public class PersonDiagnosticsSummaryDto;

public class IdentifierDiagnosticsResultDto
{
    public List<ApprovalIdentifierRowDto> Identifiers { get; set; } = new();
}

public class IntegrityIssueSummaryDto
{
    public string IssueType { get; set; } = string.Empty;
    public int Count { get; set; }
}

/// <summary>One page of diagnostics rows.</summary>
public class DiagnosticsPageDto<TRow>
{
    public List<TRow> Items { get; set; } = new();
    public int TotalCount { get; set; }
    public int Page { get; set; }
    public int PageSize { get; set; }
}

public sealed class ApprovalIdentifierPageDto : DiagnosticsPageDto<ApprovalIdentifierRowDto>;

public sealed class CompanyHeldApprovalsPageDto : DiagnosticsPageDto<CompanyHeldApprovalRowDto>;

public sealed class CompanyManufacturerUsagesPageDto : DiagnosticsPageDto<CompanyManufacturerUsageRowDto>;

public sealed class CompanyContactsPageDto : DiagnosticsPageDto<CompanyContactRowDto>;

public sealed class PersonApprovalUsagesPageDto : DiagnosticsPageDto<PersonApprovalUsageRowDto>;

public sealed class PersonHolderContactUsagesPageDto : DiagnosticsPageDto<PersonHolderContactUsageRowDto>;

public sealed class PersonCompanyLinksPageDto : DiagnosticsPageDto<PersonCompanyLinkRowDto>;

public sealed class IntegrityIssuePageDto : DiagnosticsPageDto<IntegrityIssueRowDto>;
