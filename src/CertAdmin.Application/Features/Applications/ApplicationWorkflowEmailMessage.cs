namespace CertAdmin.Application.Features.Applications;

/// <summary>A task e-mail about an application to one employee; the caller's sender renders and sends it.</summary>
public sealed record ApplicationWorkflowEmailMessage(Guid ApplicationId, string RecipientName, string RecipientEmail);
