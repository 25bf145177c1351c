/*
 * Read models for follow-ups. The detail view pairs each ID with the display names of its product,
 * approval, manufacturer, type, officer and result. Alongside it are the option shapes for
 * frequencies and manufacturers.
 */
namespace CertAdmin.Application.Features.FollowUps;

public class FollowUpDetailsDto
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string? ProductName { get; set; }
    public int ApprovalId { get; set; }
    public string? ApprovalName { get; set; }
    public int? ManufacturerId { get; set; }
    public string? ManufacturerName { get; set; }
    public int TypeId { get; set; }
    public string? TypeName { get; set; }
    public string? TypeCode { get; set; }
    public int? OfficerId { get; set; }
    public string? OfficerUserName { get; set; }
    public string? OfficerName { get; set; }
    public DateTime? PlannedDate { get; set; }
    public DateTime? DoneDate { get; set; }
    public DateTime? ReportDate { get; set; }
    public bool Done { get; set; }
    public int? ResultId { get; set; }
    public string? ResultName { get; set; }
    public string? Comment { get; set; }
}

/// <summary>
/// Carries the ID, frequency and interval values under a display name.
/// </summary>
public class FollowUpFrequencyDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int Frequency { get; set; }
    public int Interval { get; set; }
}

public class FollowUpManufacturerOptionDto
{
    public int Id { get; set; }
    public string Name { get; set; }
}
