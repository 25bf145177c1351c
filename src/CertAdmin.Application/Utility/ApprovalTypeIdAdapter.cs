/*
 * Converts integers to ApprovalTypeId through EnumValueAdapter: undefined values throw, and a null
 * input gives null.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Utility;

public static class ApprovalTypeIdAdapter
{
    public static ApprovalTypeId FromValue(int value)
        => EnumValueAdapter.FromValue<ApprovalTypeId>(value);

    public static ApprovalTypeId? FromValue(int? value)
        => EnumValueAdapter.FromValue<ApprovalTypeId>(value);
}
