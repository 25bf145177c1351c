/*
 * Data shapes for access requests as returned to callers: one flattened record that combines the
 * request, its requester, the decision and the target person, plus a wrapper for a list of them.
 */
using CertAdmin.Domain.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.AccessRequests;

public class AccessRequestDto
{
    /// <summary>
    /// On a non-nullable value type such as this Guid, [Required] always passes DataAnnotations
    /// validation because the property always holds a value, so Guid.Empty is accepted.
    /// </summary>
    [Required]
    public Guid Id { get; set; }

    [Required]
    public string RequestNumber { get; set; }

    [Required]
    public AccessRequestKind Kind { get; set; }

    [Required]
    public AccessRequestStatus Status { get; set; }

    [Required]
    public int CompanyId { get; set; }

    [Required]
    public string CompanyName { get; set; }

    public string? CompanyOrgNumber { get; set; }

    [Required]
    public int RequestedByPersonId { get; set; }

    [Required]
    public string RequestedByName { get; set; }

    public string? RequestedByEmail { get; set; }

    [Required]
    public string RequestedName { get; set; }

    [Required]
    public string RequestedEmail { get; set; }

    public string? RequestedPhone { get; set; }

    public string? RequestedTitle { get; set; }

    public string? RequestedCompanyName { get; set; }

    public string? RequestedOrgNumber { get; set; }

    public string? Justification { get; set; }

    [Required]
    public DateTime SubmittedAt { get; set; }

    public DateTime? DecidedAt { get; set; }

    public string? DecidedByName { get; set; }

    public string? DecisionNote { get; set; }

    /// <summary>
    /// TargetPersonId and the other TargetPerson strings are nullable, while
    /// TargetPersonHasLogonAccess is a plain bool that is false when not set.
    /// </summary>
    public int? TargetPersonId { get; set; }

    [Required]
    public bool TargetPersonHasLogonAccess { get; set; }

    public string? TargetPersonName { get; set; }

    public string? TargetPersonEmail { get; set; }

    public string? TargetPersonPhone { get; set; }

    /// <summary>
    /// Starts as an empty array, so the list is never null unless a caller assigns null.
    /// </summary>
    [Required]
    public IReadOnlyList<AccessRequestCompanyLinkDto> TargetPersonCompanies { get; set; } =
        Array.Empty<AccessRequestCompanyLinkDto>();
}

public class AccessRequestListResultDto
{
    /// <summary>
    /// Defaults to an empty array, so a result with no requests holds an empty list rather than
    /// null.
    /// </summary>
    [Required]
    public IReadOnlyList<AccessRequestDto> Items { get; set; } = Array.Empty<AccessRequestDto>();
}
