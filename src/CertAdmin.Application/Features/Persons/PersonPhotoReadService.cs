/*
 * Fetches a person's photo, turning a null query result into NotFound and anything else into
 * Success.
 */
namespace CertAdmin.Application.Features.Persons;

public sealed class PersonPhotoReadService(IPersonPhotoQuery photoQuery)
{
    public async Task<Application.Common.Results.Result<PersonPictureVm>> GetPersonPhoto(int id, CancellationToken cancellationToken)
    {
        var person = await photoQuery.GetPersonPhoto(id, cancellationToken);
        return person is null
            ? Application.Common.Results.Result.NotFound<PersonPictureVm>()
            : Application.Common.Results.Result.Success(person);
    }
}
