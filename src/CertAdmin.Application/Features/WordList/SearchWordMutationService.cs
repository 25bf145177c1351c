/*
 * Defines the search-word DTO and a thin service that creates words through the repository and
 * turns an unsuccessful delete into a not-found result.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.WordList;

public class SearchWordDto
{
    public int? Id { get; set; }
    public string? SingleWord { get; set; }
}

public sealed class SearchWordMutationService(ISearchWordRepository repository)
{
    public Task<SearchWordDto> CreateAsync(string searchWord, CancellationToken cancellationToken)
    {
        return repository.CreateAsync(searchWord, cancellationToken);
    }

    public async Task<Result> DeleteAsync(int id, CancellationToken cancellationToken)
    {
        var deleted = await repository.DeleteAsync(id, cancellationToken);
        // A false return from the repository means no word with that id was removed.
        if (!deleted)
        {
            return Result.NotFound("Fant ikke ordet");
        }

        return Result.Success();
    }
}
