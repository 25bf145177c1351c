namespace CertAdmin.Application.Features.Documents;

/// <summary>
/// Human-readable summary for delete confirmation dialogs.
/// </summary>
/// <param name="Message">The formatted message.</param>
public sealed record DocumentDeleteSummary(string Message);
