/*
 * Read contract for search words: list them all, or test whether a given word string exists.
 */
namespace CertAdmin.Application.Features.WordList;

public interface ISearchWordQuery
{
    Task<List<SearchWordDto>> GetSearchWordsAsync(CancellationToken cancellationToken);
    Task<bool> ExistsAsync(string searchWord, CancellationToken cancellationToken);
}
