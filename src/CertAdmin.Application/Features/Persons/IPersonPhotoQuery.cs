/*
 * Returns one person's photo view model, by person id.
 */
namespace CertAdmin.Application.Features.Persons;

public interface IPersonPhotoQuery
{
    Task<PersonPictureVm> GetPersonPhoto(int id, CancellationToken cancellationToken);
}
