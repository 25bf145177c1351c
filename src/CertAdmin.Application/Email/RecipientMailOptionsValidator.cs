using Microsoft.Extensions.Options;

namespace CertAdmin.Application.Email;

/// <summary>
/// Validates recipient override rules for mail options including fixed override fallback.
/// </summary>
public sealed class RecipientMailOptionsValidator<TOptions> : IValidateOptions<TOptions>
    where TOptions : class, IRecipientMailOptions
{
    /// <summary>
    /// Prefixes every failure message so the report names the options section that failed.
    /// </summary>
    private readonly string _optionsName;

    /// <summary>
    /// Initializes a new validator instance for the provided options name.
    /// </summary>
    /// <param name="optionsName">Configuration options name.</param>
    public RecipientMailOptionsValidator(string optionsName)
    {
        _optionsName = optionsName;
    }

    /// <summary>
    /// Validates recipient mode consistency and returns IValidateOptions compatible result.
    /// </summary>
    /// <param name="name">Named options instance.</param>
    /// <param name="options">Options instance to validate.</param>
    public ValidateOptionsResult Validate(string? name, TOptions options)
    {
        var failures = new List<string>();

        // Catches numeric values bound from configuration that match no MailRecipientMode member.
        if (!Enum.IsDefined(typeof(MailRecipientMode), options.RecipientMode))
        {
            failures.Add($"{_optionsName}: RecipientMode '{options.RecipientMode}' is not supported.");
        }

        // Whitespace-only addresses count as missing; this check and the next one require the
        // override address and FixedOverride mode to appear together.
        if (options.RecipientMode == MailRecipientMode.FixedOverride
            && string.IsNullOrWhiteSpace(options.OverrideRecipientMail))
        {
            failures.Add($"{_optionsName}: OverrideRecipientMail is required when RecipientMode is {nameof(MailRecipientMode.FixedOverride)}.");
        }

        if (options.RecipientMode != MailRecipientMode.FixedOverride
            && !string.IsNullOrWhiteSpace(options.OverrideRecipientMail))
        {
            failures.Add($"{_optionsName}: OverrideRecipientMail requires RecipientMode {nameof(MailRecipientMode.FixedOverride)}.");
        }

        // The checks do not stop early, so one result lists every problem found.
        return failures.Count > 0
            ? ValidateOptionsResult.Fail(failures)
            : ValidateOptionsResult.Success;
    }
}

/// <summary>
/// Validates recipient-mode configuration and throws explicit startup exception on invalid settings.
/// </summary>
public static class RecipientMailOptionsValidator
{
    /// <summary>
    /// Validates recipient override configuration and throws when invalid.
    /// </summary>
    /// <typeparam name="TOptions">Concrete recipient options type.</typeparam>
    /// <param name="optionsName">Configuration options name.</param>
    /// <param name="options">Configured options instance.</param>
    public static TOptions ValidateAndThrow<TOptions>(string optionsName, TOptions options)
        where TOptions : class, IRecipientMailOptions
    {
        var validator = new RecipientMailOptionsValidator<TOptions>(optionsName);
        // Name is null because Validate ignores it, so the same rules apply to any named instance.
        var result = validator.Validate(name: null, options);

        if (result.Failed)
        {
            // Failures is nullable on the result type, hence the empty fallback.
            throw new OptionsValidationException(
                optionsName,
                typeof(TOptions),
                result.Failures ?? Array.Empty<string>());
        }

        return options;
    }

    /// <summary>
    /// Validates the configuration and returns the configured override recipient.
    /// </summary>
    /// <typeparam name="TOptions">Concrete recipient options type.</typeparam>
    /// <param name="optionsName">Configuration options name.</param>
    /// <param name="options">Configured options instance.</param>
    public static string GetFixedOverrideRecipient<TOptions>(string optionsName, TOptions options)
        where TOptions : class, IRecipientMailOptions
    {
        // Throws before the address is read when the configuration is inconsistent.
        ValidateAndThrow(optionsName, options);
        return options.OverrideRecipientMail!;
    }
}
