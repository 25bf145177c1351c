namespace CertAdmin.Application.Common.ListPages;

/// <summary>
/// Asks a list page for a CSV export. Only the caller's CSV-export queries read it; this layer passes it on.
/// </summary>
public sealed class ListPageCsvExportOptions;
