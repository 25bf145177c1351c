/*
 * Write contract for search words: create from a string and get back the DTO, or delete by id and
 * get a bool.
 */
namespace CertAdmin.Application.Features.WordList;

public interface ISearchWordRepository
{
    Task<SearchWordDto> CreateAsync(string searchWord, CancellationToken cancellationToken);
    Task<bool> DeleteAsync(int id, CancellationToken cancellationToken);
}
