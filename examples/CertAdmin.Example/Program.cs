// The caller's side in small: compose the library with AddApplication(), hand in the ports that the
// word-list jobs reach (kept in memory here), then validate and add a few search words.
using CertAdmin.Application;
using CertAdmin.Application.Features.WordList;
using Microsoft.Extensions.DependencyInjection;

var words = new InMemorySearchWords();
// The same in-memory instance is registered under both ports, so the query and the repository
// share one list.
using var provider = new ServiceCollection()
    .AddApplication()
    .AddSingleton<ISearchWordQuery>(words)
    .AddSingleton<ISearchWordRepository>(words)
    .BuildServiceProvider();
using var scope = provider.CreateScope();
var validation = scope.ServiceProvider.GetRequiredService<SearchWordValidationService>();
var mutation = scope.ServiceProvider.GetRequiredService<SearchWordMutationService>();

// "Brannmur" is listed twice, so its second ValidateAsync call runs after the first copy is
// already stored.
foreach (var word in new[] { "Brannmur", "Tetthet2", "to ord", "Brannmur" })
{
    var check = await validation.ValidateAsync(word, CancellationToken.None);
    if (!check.IsValid)
    {
        Console.WriteLine($"'{word}': avvist ({check.Message})");
        continue;
    }

    var created = await mutation.CreateAsync(word, CancellationToken.None);
    Console.WriteLine($"'{word}': lagt til med id {created.Id}");
}

Console.WriteLine($"Ordlisten: {string.Join(", ", (await words.GetSearchWordsAsync(CancellationToken.None)).Select(w => w.SingleWord))}");

internal sealed class InMemorySearchWords : ISearchWordQuery, ISearchWordRepository
{
    private readonly List<SearchWordDto> words = [];

    /// <summary>
    /// ToList hands out a copy, so a caller can't change the stored list through the result.
    /// </summary>
    public Task<List<SearchWordDto>> GetSearchWordsAsync(CancellationToken cancellationToken) => Task.FromResult(words.ToList());

    /// <summary>
    /// The match ignores case, so "brannmur" finds "Brannmur".
    /// </summary>
    public Task<bool> ExistsAsync(string searchWord, CancellationToken cancellationToken) =>
        Task.FromResult(words.Any(w => string.Equals(w.SingleWord, searchWord, StringComparison.OrdinalIgnoreCase)));

    public Task<SearchWordDto> CreateAsync(string searchWord, CancellationToken cancellationToken)
    {
        // On an empty list Max gives null and the first id is 1; with ids 1 and 3 stored, the next
        // is 4.
        var word = new SearchWordDto { Id = (words.Max(w => w.Id) ?? 0) + 1, SingleWord = searchWord };
        words.Add(word);
        return Task.FromResult(word);
    }

    /// <summary>
    /// True only when at least one word with that id was removed.
    /// </summary>
    public Task<bool> DeleteAsync(int id, CancellationToken cancellationToken) =>
        Task.FromResult(words.RemoveAll(w => w.Id == id) > 0);
}
