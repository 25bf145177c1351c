/*
 * Converts integers to ApplicationKind through EnumValueAdapter: undefined values throw, and a
 * null input gives null.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Utility;

public static class ApplicationKindAdapter
{
    public static ApplicationKind FromValue(int value)
        => EnumValueAdapter.FromValue<ApplicationKind>(value);

    public static ApplicationKind? FromValue(int? value)
        => EnumValueAdapter.FromValue<ApplicationKind>(value);
}
