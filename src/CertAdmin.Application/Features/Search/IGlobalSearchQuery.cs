/*
 * Search contract that takes a nullable term and a result limit.
 */
namespace CertAdmin.Application.Features.Search;

public interface IGlobalSearchQuery
{
    Task<List<GlobalSearchResultDto>> SearchAsync(
        string? term,
        int limit,
        CancellationToken cancellationToken);
}
