/*
 * Global search result kinds; numbering starts at 1, so 0 is not a defined kind.
 */
namespace CertAdmin.Application.Features.Search;

public enum GlobalSearchResultKind
{
    ProductApproval = 1,
    PersonApproval = 2,
    Project = 3
}
