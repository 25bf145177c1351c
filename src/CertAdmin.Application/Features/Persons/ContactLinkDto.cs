/*
 * Carries an optional person id, optional person data and an email defaulting to empty.
 */
namespace CertAdmin.Application.Features.Persons;

public class ContactLinkDto
{
    public int? PersonId { get; set; }
    public PersonCreateDto? Person { get; set; }
    public string Email { get; set; } = string.Empty;
}
