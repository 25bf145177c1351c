/*
 * Turns application kinds and processing stages into Norwegian display text for application
 * screens, as pure lookups with no shared state.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications;

/// <summary>Presentation labels shared by application screens.</summary>
public static class ApplicationLabels
{
    /// <summary>The Norwegian label for an application kind.</summary>
    public static string Type(ApprovalTypeId type) => type switch
    {
        ApprovalTypeId.Cpr => "CPR",
        ApprovalTypeId.MiljøSertifikat => "Miljøsertifikat",
        _ => type.ToString()
    };

    /// <summary>
    /// Unlike Type, which falls back to the enum member name, a stage with no listed label (for
    /// example an integer cast to the enum) throws ArgumentOutOfRangeException, so any new stage
    /// needs a label here before screens can show it.
    /// </summary>
    public static string Stage(ApplicationProcessingStage stage) => stage switch
    {
        ApplicationProcessingStage.Received => "Mottatt",
        ApplicationProcessingStage.InProgress => "Under behandling",
        ApplicationProcessingStage.UnderDevelopment => "Under utarbeidelse",
        ApplicationProcessingStage.Completed => "Ferdig",
        ApplicationProcessingStage.Rejected => "Avvist",
        ApplicationProcessingStage.Archived => "Arkivert",
        ApplicationProcessingStage.Draft => "Utkast",
        ApplicationProcessingStage.Submitted => "Innsendt",
        ApplicationProcessingStage.Issued => "Utstedt",
        ApplicationProcessingStage.Decision => "Vedtak",
        ApplicationProcessingStage.Cancelled => "Kansellert",
        _ => throw new ArgumentOutOfRangeException(nameof(stage), stage, "Unknown application processing stage.")
    };
}
