/*
 * Links one person to one company, with a company-specific Email alongside the CompanyId and
 * PersonId.
 */
using CertAdmin.Application.Features.Companies;

namespace CertAdmin.Application.Features.Persons;

public class CompanyPersonDto
{
    public int Id { get; set; }

    public int CompanyId { get; set; }
    public CompanyDto? Company { get; set; }

    public int PersonId { get; set; }

    public string? Email { get; set; }
}
