namespace CertAdmin.Application.Features.Applications.Policies;

/// <summary>The intake checks of an application; the caller's query fills them.</summary>
public sealed record ApplicationIntakeCheckResult(IReadOnlyList<ApplicationIntakeCheck> Checks);
