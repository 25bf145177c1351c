/*
 * Input for creating or editing one follow-up: the product, manufacturer and type that identify
 * it, plus the fields the bulk update also sets.
 */
using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.FollowUps;

public class FollowUpCreateUpdateDto
{
    [Required]
    public int ProductId { get; set; }

    public int? ManufacturerId { get; set; }

    [Required]
    public int TypeId { get; set; }

    public int? OfficerId { get; set; }

    [Required]
    public DateTime? PlannedDate { get; set; }

    public DateTime? DoneDate { get; set; }

    public bool Done { get; set; }

    public DateTime? ReportDate { get; set; }

    public int? ResultId { get; set; }

    public string? Comment { get; set; }
}
