/*
 * Loads one person's details by id and returns a non-nullable DTO.
 */
namespace CertAdmin.Application.Features.Persons;

public interface IPersonDetailsQuery
{
    Task<PersonDetailsDto> GetPerson(int id, CancellationToken cancellationToken);
}
