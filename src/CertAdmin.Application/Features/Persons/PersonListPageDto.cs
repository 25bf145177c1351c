/*
 * Slim list-page row: names, emails, company name and a contact count, with an optional Id.
 */
namespace CertAdmin.Application.Features.Persons;

public class PersonListPageDto
{
    public int? Id { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    public string? PrivateEmail { get; set; }
    public string? CompanyName { get; set; }
    public int ContactCount { get; set; }
}
