/*
 * Paged results for the application workflow queue: a page of item records with totals and
 * optional per-bucket counts, plus small employee and capability records.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

using System.ComponentModel.DataAnnotations;

/// <summary>
/// Counts defaults to null, so a result can be built without bucket totals.
/// </summary>
public sealed record ApplicationWorkflowQueueResult(
    [property: Required] IReadOnlyList<ApplicationWorkflowQueueItemDto> Items,
    int TotalCount,
    int Page,
    int PageSize,
    ApplicationWorkflowQueueCounts? Counts = null);

public sealed record ApplicationWorkflowQueueCounts(
    int MyActions,
    int Waiting,
    int Handled);

public sealed record ApplicationWorkflowEmployeeDto(int EmployeeId, string Name);

public sealed record ApplicationWorkflowCapabilityDto(
    ApplicationWorkflowCapability Capability,
    bool Allowed,
    string? DisabledReason);
