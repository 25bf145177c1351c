/*
 * Person mutations that pass straight to the repository and turn its outcome into a Result, with
 * no checks or state of their own.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.Persons;

/// <summary>
/// Moves a person from one company to another, and deletes a person.
/// </summary>
public sealed class PersonMutationService(IPersonRepository repository)
{
    public async Task<Result<PersonDetailsDto>> MovePersonCompanyAsync(
        int id,
        MovePersonCompanyDto request,
        CancellationToken cancellationToken = default)
    {
        var moved = await repository.MovePersonCompanyAsync(id, request, cancellationToken);
        // Only Moved carries a person. Any outcome not named here is reported as the destination
        // company being missing.
        return moved.Outcome switch
        {
            PersonCompanyMoveOutcome.Moved => Result.Success(moved.Person!),
            PersonCompanyMoveOutcome.PersonNotFound => Result.NotFound<PersonDetailsDto>("Fant ikke person"),
            PersonCompanyMoveOutcome.SourceCompanyLinkNotFound =>
                Result.NotFound<PersonDetailsDto>($"Personen er ikke knyttet til selskap med ID {request.FromCompanyId}."),
            _ => Result.NotFound<PersonDetailsDto>($"Fant ikke selskap med ID {request.ToCompanyId}.")
        };
    }

    public async Task<Result> DeletePersonAsync(int id, CancellationToken cancellationToken = default)
    {
        // A false from the repository is read as the person not existing.
        return await repository.DeletePersonAsync(id, cancellationToken)
            ? Result.Success()
            : Result.NotFound("Fant ikke person");
    }
}
