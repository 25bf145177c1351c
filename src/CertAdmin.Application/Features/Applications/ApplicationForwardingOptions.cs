/*
 * Settings read under a named section; Enable defaults to false, so forwarding stays off unless it
 * is set.
 */
namespace CertAdmin.Application.Features.Applications;

public sealed class ApplicationForwardingOptions
{
    public const string SectionName = "ApplicationForwarding";

    public string Subject { get; set; } = "Ny produktsøknad til behandling";
    public string? FrontendBaseUrl { get; set; }
    public string? TemplateId { get; set; }
    public bool Enable { get; set; }
}
