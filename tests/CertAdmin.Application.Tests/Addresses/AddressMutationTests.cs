/*
 * Checks that deleting an address succeeds when the repository reports a removal, and otherwise
 * fails with a not-found detail that names the id.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Addresses;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests.Addresses;

public class AddressMutationTests
{
    [Fact]
    public async Task Delete_removes_a_known_address_and_is_not_found_for_an_unknown_one()
    {
        var repository = Substitute.For<IAddressRepository>();
        // Only id 3 is set up; for id 4 the substitute returns false by default, which the service
        // turns into not found.
        repository.DeleteAddressAsync(3, Arg.Any<CancellationToken>()).Returns(true);
        var service = Composition.Resolve<AddressMutationService>(services => services.AddSingleton(repository));

        Assert.IsType<Result.Succeeded>(await service.DeleteAddressAsync(3, default));
        var missing = Assert.IsType<Result.Failed>(await service.DeleteAddressAsync(4, default));
        Assert.Equal("Adresse med ID 4 ble ikke funnet.", missing.Failure.Detail);
    }
}
