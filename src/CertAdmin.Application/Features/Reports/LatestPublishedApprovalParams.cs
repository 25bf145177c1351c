/*
 * Carries an optional result limit for latest published approval queries.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.Reports;

public sealed class LatestPublishedApprovalParams
{
    public const int DefaultLimit = 100;

    /// <summary>
    /// RangeAttribute treats null as valid, so an omitted Limit passes validation.
    /// </summary>
    [Range(1, 500)]
    public int? Limit { get; set; }
}
