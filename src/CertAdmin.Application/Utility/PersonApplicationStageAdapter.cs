using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Utility;

/// <summary>
/// Converts a nullable integer to PersonApplicationStage, throwing for undefined values.
/// </summary>
public static class PersonApplicationStageAdapter
{
    public static PersonApplicationStage? FromValue(int? value)
        => EnumValueAdapter.FromValue<PersonApplicationStage>(value);
}
