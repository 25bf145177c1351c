/*
 * A task message whose only member is an optional storage key.
 */
namespace CertAdmin.Domain.Model;

public class RevisionChecklistTaskMessage
{
    public string? StorageKey { get; set; }
}
