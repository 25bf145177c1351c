namespace CertAdmin.Application.Common.Outbox;

/// <summary>
/// Stable, non-localized outbox status values.
/// </summary>
public static class OutboxMessageStatuses
{
    /// <summary>
    /// Status values are compared as raw strings, so changing this literal stops existing values
    /// from matching.
    /// </summary>
    public const string Pending = "pending";

    /// <summary>
    /// Server-internal terminal state for inbound webhook payloads that could not be interpreted after
    /// the HTTP request has already been acknowledged.
    /// </summary>
    public const string DeadLetter = "deadLetter";
}
