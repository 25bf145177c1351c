/*
 * Deletes addresses through the repository and turns its boolean answer into a Result.
 */
using CertAdmin.Application.Common.Results;
using System.Threading;
using System.Threading.Tasks;

namespace CertAdmin.Application.Features.Addresses;

public sealed class AddressMutationService
{
    private readonly IAddressRepository _repository;

    public AddressMutationService(IAddressRepository repository)
    {
        _repository = repository;
    }

    public async Task<Result> DeleteAddressAsync(int id, CancellationToken cancellationToken)
    {
        bool wasDeleted = await _repository.DeleteAddressAsync(id, cancellationToken);
        // A false from the repository becomes a NotFound result whose message includes the id; no
        // exception is thrown here.
        if (!wasDeleted)
        {
            return Result.NotFound($"Adresse med ID {id} ble ikke funnet.");
        }

        return Result.Success();
    }
}
