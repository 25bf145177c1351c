/*
 * Person summary for company lists: Id, first, last and full name, and email.
 */
namespace CertAdmin.Application.Features.Persons;

public class PersonForCompanyDto
{
    public int Id { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Name { get; set; }
    public string? Email { get; set; }

}
