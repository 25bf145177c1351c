/*
 * Input naming a project manager and year for bulk follow-up creation, plus the counts returned by
 * creation and by preview.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.FollowUps;

public class FollowUpCreateAllDto
{
    /// <summary>
    /// Required never fails on a non-nullable int, because an omitted value arrives as 0.
    /// </summary>
    [Required]
    public int ProjectManagerId { get; set; }

    [Required]
    public int Year { get; set; }
}

public class FollowUpCreateAllResultDto
{
    public int CreatedCount { get; set; }
    public int ProductsCount { get; set; }
    public int ControlProjectsCount { get; set; }
}

public class FollowUpCreateAllPreviewDto
{
    public int FollowUpsCount { get; set; }
    public int ProductsCount { get; set; }
    public int ControlProjectsCount { get; set; }
}
