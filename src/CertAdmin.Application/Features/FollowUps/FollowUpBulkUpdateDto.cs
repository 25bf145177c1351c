/*
 * Request and response shapes for giving many follow-ups one set of values. The service filters
 * the IDs and reports the ones it could not find.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.FollowUps;

public class FollowUpBulkUpdateDto
{
    [Required]
    [MinLength(1)]
    public List<int> FollowUpIds { get; set; } = new();

    public int? OfficerId { get; set; }

    /// <summary>
    /// Required on a nullable date rejects a missing value during model validation, and the service
    /// checks HasValue again.
    /// </summary>
    [Required]
    public DateTime? PlannedDate { get; set; }

    public DateTime? DoneDate { get; set; }

    public bool Done { get; set; }

    public DateTime? ReportDate { get; set; }

    public int? ResultId { get; set; }

    public string? Comment { get; set; }
}

public class FollowUpBulkUpdateResultDto
{
    public int RequestedCount { get; set; }
    public int UpdatedCount { get; set; }
    public List<int> MissingIds { get; set; } = new();
}
