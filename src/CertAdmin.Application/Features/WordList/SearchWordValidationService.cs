/*
 * Checks a candidate search word in a fixed order: it must be present, at most 500 characters, and
 * only letters or digits, and it must not already be stored. The result reports the first rule
 * broken, with a Norwegian message.
 */
namespace CertAdmin.Application.Features.WordList;

public sealed record SearchWordValidationDto(bool IsValid, string Message);

public sealed class SearchWordValidationService(ISearchWordQuery query)
{
    public async Task<SearchWordValidationDto> ValidateAsync(
        string searchWord,
        CancellationToken cancellationToken
    )
    {
        if (string.IsNullOrEmpty(searchWord))
        {
            return Invalid("Søkeordet må fylles ut");
        }

        if (searchWord.Length > 500)
        {
            return Invalid("Søkeordet kan ikke være lenger enn 500 tegn");
        }

        if (!searchWord.All(char.IsLetterOrDigit))
        {
            return Invalid("Ordet kan kun inneholde tall og bokstaver");
        }

        // The database lookup runs last, so input that fails the cheap checks never reaches the
        // query.
        if (await query.ExistsAsync(searchWord, cancellationToken))
        {
            return Invalid("Ordet finnes allerede i databasen");
        }

        return new SearchWordValidationDto(true, string.Empty);
    }

    private static SearchWordValidationDto Invalid(string message)
    {
        return new SearchWordValidationDto(false, message);
    }
}
