/*
 * Turns raw integers into enum values, accepting only values the enum defines and throwing
 * UndefinedEnumValueException otherwise. The nullable overload maps null to null and otherwise
 * defers to the checked one.
 */
namespace CertAdmin.Application.Utility;

/// <summary>
/// Converts raw database or protocol integers into the published enum contract.
/// </summary>
public static class EnumValueAdapter
{
    public static TEnum FromValue<TEnum>(int value)
        where TEnum : struct, Enum
    {
        // Enum.ToObject converts any integer without complaint, so the IsDefined check below is
        // what rejects values such as 99 when the enum has no member with that value.
        var candidate = (TEnum)Enum.ToObject(typeof(TEnum), value);

        if (!Enum.IsDefined(candidate))
            throw new UndefinedEnumValueException(nameof(value), value, typeof(TEnum));

        return candidate;
    }

    public static TEnum? FromValue<TEnum>(int? value)
        where TEnum : struct, Enum
        => value is null ? null : FromValue<TEnum>(value.Value);
}

/// <summary>
/// Derives from ArgumentOutOfRangeException, so it carries the rejected integer as ActualValue, and
/// it adds the target enum type.
/// </summary>
public sealed class UndefinedEnumValueException(
    string paramName,
    int actualValue,
    Type enumType) : ArgumentOutOfRangeException(
        paramName,
        actualValue,
        $"Undefined {enumType.Name} value.")
{
    public Type EnumType { get; } = enumType;
}
