/*
 * Casts a nullable integer straight to ApplicationReviewStage, so any integer passes through
 * unchecked, and null gives null.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Utility;

public static class ApplicationReviewStageAdapter
{
    public static ApplicationReviewStage? FromValue(int? value)
        => value switch
        {
            null => null,
            _ => (ApplicationReviewStage)value.Value
        };
}
