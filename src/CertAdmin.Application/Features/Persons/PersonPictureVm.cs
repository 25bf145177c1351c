/*
 * Holds a picture format and picture text, both empty rather than null by default.
 */
namespace CertAdmin.Application.Features.Persons;

public class PersonPictureVm
{
    public string PictureFormat { get; set; } = string.Empty;
    public string Picture64 { get; set; } = string.Empty;
}
