/*
 * Tests the search word feature's validation and mutation services, resolving each through the
 * composition with NSubstitute fakes for the query and repository. The validation tests cover the
 * accepted word, the rejection messages, and the rule that an overlong word is rejected before the
 * existence lookup. The mutation tests check that the repository's results pass through create and
 * delete.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.WordList;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.WordList;

public class SearchWordTests
{
    private readonly ISearchWordQuery query = Substitute.For<ISearchWordQuery>();
    private readonly ISearchWordRepository repository = Substitute.For<ISearchWordRepository>();

    /// <summary>
    /// The same substitute instances are registered on every call, so arrangements made on query or
    /// repository apply to every service resolved in a test.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services => services
        .AddSingleton(query)
        .AddSingleton(repository));

    [Fact]
    public async Task Validate_accepts_a_new_word_of_letters_and_digits()
    {
        var result = await Resolve<SearchWordValidationService>().ValidateAsync("Brannmur42", default);

        Assert.True(result.IsValid);
        await query.Received(1).ExistsAsync("Brannmur42", Arg.Any<CancellationToken>());
    }

    [Theory]
    [InlineData("", "Søkeordet må fylles ut")]
    [InlineData("to ord", "Ordet kan kun inneholde tall og bokstaver")]
    [InlineData("finnes", "Ordet finnes allerede i databasen")]
    public async Task Validate_rejects_empty_non_alphanumeric_and_existing_words(string word, string message)
    {
        // Only "finnes" is arranged to exist; the other words get the substitute's default false.
        query.ExistsAsync("finnes", Arg.Any<CancellationToken>()).Returns(true);

        var result = await Resolve<SearchWordValidationService>().ValidateAsync(word, default);

        Assert.False(result.IsValid);
        Assert.Equal(message, result.Message);
    }

    [Fact]
    public async Task Validate_rejects_a_word_longer_than_500_characters_before_asking_the_database()
    {
        // 501 characters is one past the 500-character limit.
        var result = await Resolve<SearchWordValidationService>().ValidateAsync(new string('a', 501), default);

        Assert.Equal("Søkeordet kan ikke være lenger enn 500 tegn", result.Message);
        await query.DidNotReceiveWithAnyArgs().ExistsAsync(default!, default);
    }

    [Fact]
    public async Task Create_adds_the_word_through_the_repository()
    {
        repository.CreateAsync("brann", Arg.Any<CancellationToken>())
            .Returns(new SearchWordDto { Id = 7, SingleWord = "brann" });

        var created = await Resolve<SearchWordMutationService>().CreateAsync("brann", default);

        Assert.Equal(7, created.Id);
    }

    [Fact]
    public async Task Delete_succeeds_for_a_known_word_and_is_not_found_otherwise()
    {
        repository.DeleteAsync(1, Arg.Any<CancellationToken>()).Returns(true);
        var service = Resolve<SearchWordMutationService>();

        Assert.IsType<Result.Succeeded>(await service.DeleteAsync(1, default));
        // Id 2 was never arranged, so DeleteAsync returns false, which must become a not-found
        // failure.
        var missing = Assert.IsType<Result.Failed>(await service.DeleteAsync(2, default));
        Assert.IsType<ResultFailure.NotFoundFailure>(missing.Failure);
    }
}
