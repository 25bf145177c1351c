/*
 * A mutable tally of one migration run, filled in by DocumentMigrationService. Success is true
 * whenever no document failed, even if some were skipped.
 */
namespace CertAdmin.Application.Storage;

public class DocumentMigrationSummary
{
    public bool Success => FailedCount == 0;
    public int TotalDocuments { get; set; }
    public int MigratedCount { get; set; }
    public int SkippedCount { get; set; }
    public int FailedCount { get; set; }
    public List<string> Errors { get; set; } = [];
    public TimeSpan Duration { get; set; }
}
