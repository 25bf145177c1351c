/*
 * Declares one audit event search. Every filter is optional and defaults to null, the defaults are
 * page 1 and page size 50, and there is a fetchAll flag.
 */
namespace CertAdmin.Application.Features.AuditEvents;

public interface IAuditEventListQuery
{
    Task<AuditEventQueryPage> GetAuditEventsAsync(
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
        CancellationToken cancellationToken = default);
}
