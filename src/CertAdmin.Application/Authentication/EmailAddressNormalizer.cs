/*
 * Trims the email and lower-cases it with the invariant culture, while blank or whitespace-only
 * input yields null.
 */
namespace CertAdmin.Application.Authentication;

public static class EmailAddressNormalizer
{
    public static string Normalize(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return null;
        }

        return email
            .Trim()
            .ToLowerInvariant();
    }
}
