/*
 * Person writes. Create and update return a mutation wrapper around the person DTO, and delete
 * returns a boolean. Moving a person between companies returns a result type, and its outcome enum
 * lists one success and three failures.
 */
namespace CertAdmin.Application.Features.Persons;

public enum PersonCompanyMoveOutcome
{
    Moved,
    PersonNotFound,
    SourceCompanyLinkNotFound,
    TargetCompanyNotFound
}

public interface IPersonRepository
{
    Task<PersonMutation<PersonDto>> CreatePersonAsync(
        PersonCreateDto personDto,
        CancellationToken cancellationToken = default);

    Task<PersonMutation<PersonDto>> UpdatePersonAsync(
        int id,
        PersonUpdateDto personDto,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The failure outcomes separate a missing person, a missing link to the source company and a
    /// missing target company. This call requires a cancellation token.
    /// </summary>
    Task<PersonCompanyMoveResult> MovePersonCompanyAsync(
        int id,
        MovePersonCompanyDto moveDto,
        CancellationToken cancellationToken);

    Task<bool> DeletePersonAsync(int id, CancellationToken cancellationToken = default);
}
