/*
 * Extends PersonDto with the person's company, which may be null.
 */
using CertAdmin.Application.Features.Companies;

namespace CertAdmin.Application.Features.Persons;

public class PersonWithCompanyDto : PersonDto
{
    public CompanyDto? Company { get; set; }
}
