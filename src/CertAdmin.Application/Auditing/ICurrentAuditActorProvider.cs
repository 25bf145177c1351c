/*
 * Declares one synchronous accessor that takes no arguments and returns a CurrentAuditActor value.
 */
namespace CertAdmin.Application.Auditing;

public interface ICurrentAuditActorProvider
{
    CurrentAuditActor GetCurrentActor();
}
