/*
 * Exposes the environment name as a property and the production check as a separate method.
 */
namespace CertAdmin.Application.Common.Runtime;

public interface IApplicationEnvironment
{
    string EnvironmentName { get; }

    bool IsProduction();
}
