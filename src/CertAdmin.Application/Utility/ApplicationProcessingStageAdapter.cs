/*
 * Converts integers to ApplicationProcessingStage through EnumValueAdapter: undefined values throw
 * UndefinedEnumValueException, and a null input stays null.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Utility;

public static class ApplicationProcessingStageAdapter
{
    public static ApplicationProcessingStage FromValue(int value)
        => EnumValueAdapter.FromValue<ApplicationProcessingStage>(value);

    public static ApplicationProcessingStage? FromValue(int? value)
        => EnumValueAdapter.FromValue<ApplicationProcessingStage>(value);
}
