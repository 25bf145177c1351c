/*
 * A thin layer over the photo repository. Publishing is forwarded unchanged, and deletion turns
 * the repository's boolean into a Result.
 */
namespace CertAdmin.Application.Features.Persons;

public sealed class PersonPhotoMutationService(IPersonPhotoRepository photoRepository)
{
    public Task PublishPhotoAsync(int personId, byte[] photoBytes, string pictureFormat, CancellationToken cancellationToken)
        => photoRepository.PublishPhotoAsync(personId, photoBytes, pictureFormat, cancellationToken);

    /// <summary>
    /// A false return from the repository becomes NotFound with no message, and true becomes
    /// Success.
    /// </summary>
    public async Task<Application.Common.Results.Result> DeletePersonPhoto(int id, CancellationToken cancellationToken)
    {
        var deleted = await photoRepository.DeletePersonPhoto(id, cancellationToken);
        return deleted ? Application.Common.Results.Result.Success() : Application.Common.Results.Result.NotFound();
    }
}
