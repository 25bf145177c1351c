/*
 * Returns an enum value's wire string: the JsonStringEnumMemberName on its field if present, else
 * the member name.
 */
using System.Reflection;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.Reports;

internal static class DashboardContractValues
{
    public static string WireValue<TEnum>(TEnum value) where TEnum : struct, Enum
    {
        // A combined flags value or an undefined number names no field, so GetField gives null and
        // the plain ToString text is returned.
        var field = typeof(TEnum).GetField(value.ToString());
        return field?
            .GetCustomAttribute<JsonStringEnumMemberNameAttribute>()?
            .Name ?? value.ToString();
    }
}
