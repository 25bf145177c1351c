/*
 * Passes a filtered, paged list of audit events from a query abstraction to its callers.
 * AuditEventDto describes one recorded change, with its old and new values and an optional
 * approval link. The service hands every filter and paging argument to IAuditEventListQuery and
 * wraps the returned events, total count and total pages in an AuditEventPageResult.
 */
namespace CertAdmin.Application.Features.AuditEvents;

public class AuditEventDto
{
    public int Id { get; set; }
    public DateTime CreatedDate { get; set; }
    public string? ChangedBy { get; set; }
    public string? ChangedByDisplayName { get; set; }
    public string Action { get; set; } = null!;
    public string TableName { get; set; } = null!;
    public string? PrimaryKey { get; set; }
    public string? OldValues { get; set; }
    public string? NewValues { get; set; }
    public int? ApprovalId { get; set; }
    public string? ApprovalNumber { get; set; }
    public string? ApprovalKind { get; set; }
    public Dictionary<string, string>? OldDisplayValues { get; set; }
    public Dictionary<string, string>? NewDisplayValues { get; set; }
}

public sealed class AuditEventFeedService
{
    private IAuditEventListQuery _query;

    public AuditEventFeedService(IAuditEventListQuery query) => _query = query;

    public async Task<AuditEventPageResult> GetAuditEventsAsync(
        string? tableName = null,
        string? primaryKey = null,
        string? action = null,
        string? changedBy = null,
        DateTime? fromDate = null,
        DateTime? toDate = null,
        string? approvalRef = null,
        int page = 1,
        int pageSize = 50,
        bool fetchAll = false,
        CancellationToken cancellationToken = default)
    {
        // Arguments go through unchanged, nulls included, and no check is made here on pageSize,
        // page or date order.
        AuditEventQueryPage result = await _query.GetAuditEventsAsync(
            tableName, primaryKey, action, changedBy, fromDate, toDate, approvalRef,
            page, pageSize, fetchAll, cancellationToken);

        int totalPages = result.TotalPages;
        // The reported page is 1 when fetchAll is set, and otherwise is clamped to at least 1, so
        // a page of 0 or -3 is reported as 1 even though the query received the raw value.
        return new AuditEventPageResult(result.Events, result.TotalCount, totalPages,
            fetchAll ? 1 : Math.Max(1, page));
    }
}
