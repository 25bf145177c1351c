/*
 * Holds reviewed company and product data for an application workflow step as an immutable record
 * that compares by value.
 */
using CertAdmin.Domain.Utility;
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// Required rejects only a null ProductGroupIds, so an empty list still validates; CompanyId and
/// ApprovalTypeId default to null when omitted.
/// </summary>
public sealed record ApplicationWorkflowReviewedDataDto(
    string CompanyName,
    string CompanyOrganizationNumber,
    string Classification,
    string ProductType,
    [property: Required] IReadOnlyList<int> ProductGroupIds,
    int Version,
    int? CompanyId = null,
    ApprovalTypeId? ApprovalTypeId = null
);
