/*
 * Wraps a non-null mutation value with an optional provisioning email.
 */
namespace CertAdmin.Application.Features.Persons;

public sealed record PersonMutation<T>
{
    public PersonMutation(T value, string? userProvisioningEmail = null)
    {
        ArgumentNullException.ThrowIfNull(value);
        Value = value;

        // Blank or whitespace emails become null, so consumers need only a null check.
        UserProvisioningEmail = string.IsNullOrWhiteSpace(userProvisioningEmail)
            ? null
            : userProvisioningEmail;
    }

    public T Value { get; }
    public string? UserProvisioningEmail { get; }
}
