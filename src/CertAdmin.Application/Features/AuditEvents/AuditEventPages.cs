namespace CertAdmin.Application.Features.AuditEvents;

/// <summary>
/// One page of audit events as the caller's query reads it.
/// </summary>
public sealed record AuditEventQueryPage(List<AuditEventDto> Events, int TotalCount, int TotalPages);

/// <summary>
/// One page of the audit feed, with the page it is.
/// </summary>
public sealed record AuditEventPageResult(
    List<AuditEventDto> Events,
    int TotalCount,
    int TotalPages,
    int CurrentPage);
