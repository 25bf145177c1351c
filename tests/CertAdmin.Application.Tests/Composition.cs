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
        // Ports are added after AddApplication, so each substitute is the last registration for
        // its type and is the one resolved.
        var services = new ServiceCollection().AddApplication();
        addPorts(services);
        // A scope is created so that scoped services resolve. Every call builds a new provider;
        // only instances handed in are shared between calls.
        return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<T>();
    }

    /// <summary>A unit of work that runs the operations it is given that return a <typeparamref name="TResult"/>.</summary>
    public static IUnitOfWork RunsOperations<TResult>(this IUnitOfWork unitOfWork)
    {
        // Runs the operation at once with the call's token and returns its result, as a committed
        // transaction would.
        unitOfWork.ExecuteInTransactionAsync(Arg.Any<Func<CancellationToken, Task<TResult>>>(), Arg.Any<CancellationToken>())
            .Returns(call => call.Arg<Func<CancellationToken, Task<TResult>>>()(call.Arg<CancellationToken>()));
        return unitOfWork;
    }
}

/// <summary>
/// The ports a test hands in: substitutes made on request, and given instances.
/// </summary>
internal sealed class Ports
{
    private readonly ServiceCollection services = new();

    public T Add<T>() where T : class
    {
        var port = Substitute.For<T>();
        services.AddSingleton(port);
        return port;
    }

    public Ports With<T>(T instance) where T : class
    {
        services.AddSingleton(instance);
        return this;
    }

    /// <summary>
    /// Registrations are copied on each resolve, so ports added after an earlier resolve are still
    /// seen. The same substitute instances are reused each time.
    /// </summary>
    public T Resolve<T>() where T : notnull => Composition.Resolve<T>(target =>
    {
        foreach (var port in services)
        {
            target.Add(port);
        }
    });
}

