/*
 * Loads one person by id through the injected query and wraps the outcome in a Result.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Persons;

public sealed class PersonDetailsService
{
    private readonly IPersonDetailsQuery detailsQuery;

    public PersonDetailsService(IPersonDetailsQuery detailsQuery)
    {
        this.detailsQuery = detailsQuery;
    }

    public async Task<Result<PersonDetailsDto>> GetPerson(int id, CancellationToken cancellationToken)
    {
        PersonDetailsDto? person = await detailsQuery.GetPerson(id, cancellationToken);
        // A null from the query maps to NotFound; any other value passes through as Success.
        return person is null
            ? Result.NotFound<PersonDetailsDto>()
            : Result.Success(person);
    }
}
