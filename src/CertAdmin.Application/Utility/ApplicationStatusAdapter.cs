/*
 * Converts integers to ApplicationStatus through EnumValueAdapter: undefined values throw
 * UndefinedEnumValueException, and null stays null.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Utility;

public static class ApplicationStatusAdapter
{
    public static ApplicationStatus FromValue(int value)
        => EnumValueAdapter.FromValue<ApplicationStatus>(value);

    public static ApplicationStatus? FromValue(int? value)
        => EnumValueAdapter.FromValue<ApplicationStatus>(value);
}
