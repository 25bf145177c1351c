/*
 * Publishes a person's photo as raw bytes with a format string, and deletes the photo, returning a
 * boolean.
 */
namespace CertAdmin.Application.Features.Persons;

public interface IPersonPhotoRepository
{
    Task PublishPhotoAsync(
        int personId,
        byte[] photoBytes,
        string pictureFormat,
        CancellationToken cancellationToken);

    Task<bool> DeletePersonPhoto(int id, CancellationToken cancellationToken);
}
