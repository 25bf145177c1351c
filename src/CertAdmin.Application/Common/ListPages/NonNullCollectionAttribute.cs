using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Common.ListPages;

/// <summary>
/// Rejects a list-page collection (filters, sorts) that is null; an empty one is valid.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class NonNullCollectionAttribute : ValidationAttribute
{
    public NonNullCollectionAttribute()
        : base("The {0} field must not be null.")
    {
    }

    public override bool IsValid(object? value) => value is not null;
}
