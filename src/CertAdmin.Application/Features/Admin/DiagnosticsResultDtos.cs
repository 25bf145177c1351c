/*
 * Holds the shapes that the diagnostics queries fill and AdminDiagnosticsService hands back. There
 * is one result per approval or identifier lookup and a count per integrity issue type. Paged rows
 * all go through a single generic page type.
 */
namespace CertAdmin.Application.Features.Admin;

/// <summary>
/// The approval lookup's answer: its core record, the relations found around it and any warnings
/// raised.
/// </summary>
public class ApprovalDiagnosticsResultDto
{
    public ApprovalDiagnosticsCoreDto Core { get; set; } = new();
    public List<ApprovalDiagnosticsRelationDto> Relations { get; set; } = new();
    public List<ApprovalDiagnosticsWarningDto> Warnings { get; set; } = new();
}

/// <summary>A finding of the diagnostics queries, as an integrity issue row names one; the caller's queries fill it.</summary>
public class ApprovalDiagnosticsWarningDto
{
    public string IssueType { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Detail { get; set; }
}

/// <summary>The person found by a person lookup, with how much uses them; the caller's queries fill it.</summary>
public class PersonDiagnosticsSummaryDto
{
    public int PersonId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Email { get; set; }
    public string? Discriminator { get; set; }

    public int ApprovalUsageCount { get; set; }
    public int HolderContactUsageCount { get; set; }
    public int CompanyLinkCount { get; set; }
    public int HolderContactMismatchCount { get; set; }
}

public class IdentifierDiagnosticsResultDto
{
    /// <summary>
    /// Identifier rows from the identifier query, of the same row type the approval identifier page
    /// uses.
    /// </summary>
    public List<ApprovalIdentifierRowDto> Identifiers { get; set; } = new();
}

/// <summary>
/// One integrity issue type with its count, as the summary query reports it.
/// </summary>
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

/// <summary>
/// Each closed page type fixes the row type of one paged query, so a query returns, say,
/// CompanyContactsPageDto rather than the open generic type.
/// </summary>
public sealed class ApprovalIdentifierPageDto : DiagnosticsPageDto<ApprovalIdentifierRowDto>;

public sealed class CompanyHeldApprovalsPageDto : DiagnosticsPageDto<CompanyHeldApprovalRowDto>;

public sealed class CompanyManufacturerUsagesPageDto : DiagnosticsPageDto<CompanyManufacturerUsageRowDto>;

public sealed class CompanyContactsPageDto : DiagnosticsPageDto<CompanyContactRowDto>;

public sealed class PersonApprovalUsagesPageDto : DiagnosticsPageDto<PersonApprovalUsageRowDto>;

public sealed class PersonHolderContactUsagesPageDto : DiagnosticsPageDto<PersonHolderContactUsageRowDto>;

public sealed class PersonCompanyLinksPageDto : DiagnosticsPageDto<PersonCompanyLinkRowDto>;

public sealed class IntegrityIssuePageDto : DiagnosticsPageDto<IntegrityIssueRowDto>;
