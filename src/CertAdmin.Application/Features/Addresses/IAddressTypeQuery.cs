/*
 * Declares loading all address types as a mutable List of AddressTypeDto; the cancellation token
 * is required.
 */
namespace CertAdmin.Application.Features.Addresses;

public interface IAddressTypeQuery
{
    Task<List<AddressTypeDto>> GetAddressTypesAsync(CancellationToken cancellationToken);
}
