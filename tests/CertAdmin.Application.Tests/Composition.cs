using CertAdmin.Application;
using CertAdmin.Application.Common.Transactions;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application.Tests;

/// <summary>
/// Composes the library as a caller does: AddApplication() plus the ports a test hands in.
/// </summary>
internal static class Composition
{
    public static T Resolve<T>(Action<IServiceCollection> addPorts)
        where T : notnull
    {
        var services = new ServiceCollection().AddApplication();
        addPorts(services);
        return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<T>();
    }

    /// <summary>A unit of work that runs the operations it is given that return a <typeparamref name="TResult"/>.</summary>
    public static IUnitOfWork RunsOperations<TResult>(this IUnitOfWork unitOfWork)
    {
        unitOfWork.ExecuteInTransactionAsync(Arg.Any<Func<CancellationToken, Task<TResult>>>(), Arg.Any<CancellationToken>())
            .Returns(call => call.Arg<Func<CancellationToken, Task<TResult>>>()(call.Arg<CancellationToken>()));
        return unitOfWork;
    }
}
