namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// A company as other DTOs carry it (an employee's company, a person's employer); the caller's queries fill it.
/// </summary>
public class CompanyDto
{
    public int Id { get; set; }
    public int? ParentId { get; set; }
    public string? CustomerNumber { get; set; }
    public string? OrgNumber { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? Fax { get; set; }
    public string? Email { get; set; }
    public string? HomePage { get; set; }
    public bool Enterprise { get; set; }
    public bool IsActive { get; set; }
    public string? Comment { get; set; }
}
