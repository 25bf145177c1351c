namespace CertAdmin.Application.Email;

/// <summary>
/// Defines recipient routing mode for CertAdmin mail workflows.
/// </summary>
public enum MailRecipientMode
{
    /// <summary>
    /// Recipient is resolved via employee lookup.
    /// </summary>
    EmployeeLookup = 0,

    /// <summary>
    /// Fixed configured recipient mode: all workflow e-mails are sent to one configured override address.
    /// </summary>
    FixedOverride = 1
}

/// <summary>
/// Exposes configured recipient routing capabilities for mail options validation/runtime resolution.
/// </summary>
public interface IRecipientMailOptions
{
    /// <summary>
    /// Returns configured recipient routing mode.
    /// </summary>
    MailRecipientMode RecipientMode { get; }

    /// <summary>
    /// Returns configured mail address used when recipient mode is <see cref="MailRecipientMode.FixedOverride"/>.
    /// </summary>
    string? OverrideRecipientMail { get; }
}
