/*
 * Works out once, during construction, how outgoing mail is delivered. The constructor first
 * cleans OverrideRecipientMails and stores the result in OverrideRecipients. Resolve then reads
 * that property to decide whether Override can be honoured, so the assignment must come before the
 * call. Mode and OverrideRecipients are get-only and fixed afterwards, and SendsMail is derived
 * from Mode. Each refusal degrades to LogOnly and is reported through source-generated
 * LoggerMessage methods, followed by an Information line naming the outcome.
 */
using System.Net.Mail;
using CertAdmin.Application.Common.Runtime;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Email;

/// <summary>
/// Resolves <see cref="MailSharedOptions.Delivery"/> into the mode mail actually goes out
/// in. Anything that cannot be honoured falls back to <see cref="MailDeliveryMode.LogOnly"/>
/// and logs an <c>Error</c> naming the cause.
/// </summary>
public sealed partial class MailDeliveryPolicy
{
    public MailDeliveryPolicy(
        IOptions<MailSharedOptions> mailSharedOptions,
        IApplicationEnvironment applicationEnvironment,
        ILogger<MailDeliveryPolicy> logger)
    {
        var options = mailSharedOptions.Value;
        // A null list from configuration is treated as empty.
        var configuredOverrides = options.OverrideRecipientMails ?? [];
        // Blank entries go first. Each remaining entry is trimmed and must parse as a MailAddress
        // whose bare address equals the trimmed text, so a "Name <address>" form is dropped.
        // Duplicates are removed case-insensitively, keeping the first spelling.
        var usableOverrides = configuredOverrides
            .Where(address => !string.IsNullOrWhiteSpace(address))
            .Select(address => address.Trim())
            .Where(IsUsableAddress)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        // The dropped count lumps together blank, malformed and duplicate entries. For example,
        // three entries where one is blank and one repeats another leave one usable entry and log
        // "2 of 3".
        if (usableOverrides.Count != configuredOverrides.Count)
        {
            LogOverrideRecipientsDropped(
                logger,
                configuredOverrides.Count - usableOverrides.Count,
                configuredOverrides.Count);
        }
        OverrideRecipients = usableOverrides;
        Mode = Resolve(
            configured: options.Delivery,
            environment: applicationEnvironment,
            logger: logger);
        LogResolvedMode(logger, Mode, applicationEnvironment.EnvironmentName);
    }

    /// <summary>
    /// The mode in force for the whole process.
    /// </summary>
    public MailDeliveryMode Mode { get; }

    /// <summary>
    /// The recipients <see cref="MailDeliveryMode.Override"/> delivers every mail
    /// to, deduplicated and with unusable entries removed.
    /// </summary>
    public IReadOnlyList<string> OverrideRecipients { get; }

    /// <summary>Whether mail actually leaves the host in the resolved mode.</summary>
    public bool SendsMail => Mode != MailDeliveryMode.LogOnly;

    private static bool IsUsableAddress(string address)
        => MailAddress.TryCreate(address, out var parsed) && parsed.Address == address;

    private MailDeliveryMode Resolve(string? configured, IApplicationEnvironment environment, ILogger logger)
    {
        // A missing or blank Delivery gives LogOnly without an Error, leaving only the closing
        // Information line.
        if (string.IsNullOrWhiteSpace(configured))
        {
            return MailDeliveryMode.LogOnly;
        }

        // Matching ignores case, so "live" is accepted. TryParse also accepts numeric strings, and
        // IsDefined rejects any number outside the declared values.
        if (!Enum.TryParse<MailDeliveryMode>(configured, ignoreCase: true, out var mode) || !Enum.IsDefined(mode))
        {
            LogUnknownModeRefused(logger, configured);
            return MailDeliveryMode.LogOnly;
        }

        // Live additionally requires a production environment, while Override and LogOnly are
        // allowed anywhere.
        if (mode == MailDeliveryMode.Live && !environment.IsProduction())
        {
            LogLiveOutsideProductionRefused(logger, environment.EnvironmentName);
            return MailDeliveryMode.LogOnly;
        }

        if (mode == MailDeliveryMode.Override && OverrideRecipients.Count == 0)
        {
            LogOverrideWithoutRecipientRefused(logger);
            return MailDeliveryMode.LogOnly;
        }

        return mode;
    }

    [LoggerMessage(EventId = 4080, Level = LogLevel.Information,
        Message = "[Mail] Delivery={Mode} in environment {Environment}")]
    private static partial void LogResolvedMode(ILogger logger, MailDeliveryMode mode, string environment);

    [LoggerMessage(EventId = 4081, Level = LogLevel.Error,
        Message = "[Mail] MailShared:Delivery={Configured} is not a known mode. Nothing will be sent; set LogOnly, Override or Live.")]
    private static partial void LogUnknownModeRefused(ILogger logger, string configured);

    [LoggerMessage(EventId = 4082, Level = LogLevel.Error,
        Message = "[Mail] MailShared:Delivery=Live is refused in environment {Environment}. Real recipients are only mailed from Production; nothing will be sent.")]
    private static partial void LogLiveOutsideProductionRefused(ILogger logger, string environment);

    [LoggerMessage(EventId = 4083, Level = LogLevel.Error,
        Message = "[Mail] MailShared:Delivery=Override requires MailShared:OverrideRecipientMails. Nothing will be sent.")]
    private static partial void LogOverrideWithoutRecipientRefused(ILogger logger);

    [LoggerMessage(EventId = 4084, Level = LogLevel.Warning,
        Message = "[Mail] {Dropped} of {Configured} MailShared:OverrideRecipientMails entries were blank, malformed or duplicate and are ignored.")]
    private static partial void LogOverrideRecipientsDropped(ILogger logger, int dropped, int configured);
}
