/*
 * Declares a cache keyed by a normalized email together with a cache token; TryGet reports a hit
 * through its bool result and out parameter, and Store writes an entry under the same pair.
 */
namespace CertAdmin.Application.Authentication;

public interface IAuthorizationEmployeeCache
{
    bool TryGet(string normalizedEmail, string cacheToken, out AuthorizationEmployee employee);

    void Store(string normalizedEmail, string cacheToken, AuthorizationEmployee employee);
}
