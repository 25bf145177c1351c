/*
 * Pairs the outcome of an employee create, update or delete with the email addresses before and
 * after it. A null value is rejected, and blank or whitespace-only emails are stored as null.
 */
namespace CertAdmin.Application.Features.Employees;

public sealed record EmployeeProfileMutation<T>
{
    public EmployeeProfileMutation(T value, string previousEmail = null, string currentEmail = null)
    {
        ArgumentNullException.ThrowIfNull(value);

        Value = value;
        PreviousEmail = string.IsNullOrWhiteSpace(previousEmail)
            ? null
            : previousEmail;
        CurrentEmail = string.IsNullOrWhiteSpace(currentEmail)
            ? null
            : currentEmail;
    }

    public T Value { get; }

    public string PreviousEmail { get; }

    public string CurrentEmail { get; }
}
