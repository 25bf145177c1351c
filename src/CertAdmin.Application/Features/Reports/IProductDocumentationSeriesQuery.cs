namespace CertAdmin.Application.Features.Reports;

/// <summary>
/// Server-side year/snapshot aggregation boundary for product documentation series.
/// </summary>
public interface IProductDocumentationSeriesQuery
{
    /// <summary>
    /// Returns the years available for this reporting surface. The current-year bound is taken from the caller,
    /// which determines it from its own business clock.
    /// </summary>
    Task<List<int>> GetAvailableYearsAsync(int currentYear, CancellationToken cancellationToken);

    /// <summary>
    /// Counts year/snapshot pairs in aggregate for the filters given in the request.
    /// </summary>
    Task<ProductDocumentationSeriesCounts> GetCountsAsync(
        ProductDocumentationSeriesCountsRequest request,
        CancellationToken cancellationToken);
}

/// <summary>
/// This enum has no string converter attribute, so its member order sets the underlying numbers.
/// Append new members instead of reordering.
/// </summary>
public enum ProductDocumentationSnapshotSource
{
    CompactSnapshot,
    LegacySnapshot
}
