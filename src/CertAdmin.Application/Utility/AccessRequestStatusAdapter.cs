/*
 * Converts a nullable integer to AccessRequestStatus, throwing for undefined values.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Utility;

public static class AccessRequestStatusAdapter
{
    public static AccessRequestStatus? FromValue(int? value)
        => EnumValueAdapter.FromValue<AccessRequestStatus>(value);
}
