/*
 * Checks whether a person with the given id exists.
 */
namespace CertAdmin.Application.Features.Persons;

public interface IPersonMutationFacts
{
    Task<bool> PersonExistsAsync(int id, CancellationToken cancellationToken = default);
}
