/*
 * Declares queuing user creation for an email; sendEmail defaults to true and isEmailConfirmed to
 * false, so a caller must pass values to change either behavior.
 */
namespace CertAdmin.Application.Common.Messaging;

public interface IUserProvisioningService
{
    Task QueueCreateUserAsync(
        string email,
        bool sendEmail = true,
        bool isEmailConfirmed = false,
        CancellationToken cancellationToken = default);
}
