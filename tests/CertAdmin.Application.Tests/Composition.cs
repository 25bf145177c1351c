using CertAdmin.Application;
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
}
