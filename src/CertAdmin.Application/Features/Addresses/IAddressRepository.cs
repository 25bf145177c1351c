/*
 * Declares deleting an address by id with success reported as a bool; the cancellation token is
 * required.
 */
namespace CertAdmin.Application.Features.Addresses;

public interface IAddressRepository
{
    Task<bool> DeleteAddressAsync(int id, CancellationToken cancellationToken);
}
