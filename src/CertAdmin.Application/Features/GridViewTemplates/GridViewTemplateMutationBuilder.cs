/*
 * Turns a GridViewTemplateSaveDto into checked mutation data in two stages. A synchronous pass
 * trims and validates storage key, name and JSON payload, checks the chosen visibility against the
 * caller's permission flags and normalizes share e-mails. Only for Shared templates is a second,
 * async pass made that looks those e-mails up through IGridViewTemplateMutationFacts and turns
 * them into employee ids. The first failure at any step ends the build and is returned as a failed
 * Result.
 */
using System.Text.Json;
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.GridViewTemplates;

internal static class GridViewTemplateMutationBuilder
{
    internal static async Task<Result<GridViewTemplateMutationData>> BuildAsync(
        IGridViewTemplateMutationFacts mutationFacts,
        GridViewTemplateCurrentEmployee currentEmployee,
        GridViewTemplateSaveDto dto,
        CancellationToken cancellationToken)
    {
        var normalizedInput = NormalizeAndValidate(dto, currentEmployee);
        if (normalizedInput is Result<GridViewTemplateNormalizedInput>.Failed failedInput)
        {
            return new Result<GridViewTemplateMutationData>.Failed(failedInput.Failure);
        }

        var input = normalizedInput.Value;
        var sharedEmployeeIdsResult = await ResolveSharedEmployeeIdsAsync(
            mutationFacts,
            currentEmployee.Id,
            input.Visibility,
            input.SharedWithEmployeeEmails,
            cancellationToken);
        // Only the failure's Detail text is kept; it is re-raised as a validation failure.
        if (sharedEmployeeIdsResult is Result<IReadOnlyList<int>>.Failed sharedEmployeeFailure)
        {
            return Result.ValidationFailed<GridViewTemplateMutationData>(sharedEmployeeFailure.Failure.Detail);
        }

        return Result.Success(new GridViewTemplateMutationData(
            input.StorageKey,
            input.Name,
            input.PayloadJson,
            input.Visibility,
            sharedEmployeeIdsResult.Value!));
    }

    internal static string? NormalizeEmail(string? email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return null;
        }

        return email.Trim().ToLowerInvariant();
    }

    /// <summary>
    /// Null-tolerant through the ?. operator; a key that is blank after trimming gives null, which
    /// NormalizeAndValidate reports as a missing key.
    /// </summary>
    internal static string? NormalizeStorageKey(string storageKey)
    {
        var normalizedStorageKey = storageKey?.Trim();
        return string.IsNullOrWhiteSpace(normalizedStorageKey)
            ? null
            : normalizedStorageKey;
    }

    private static Result<GridViewTemplateNormalizedInput> NormalizeAndValidate(
        GridViewTemplateSaveDto dto,
        GridViewTemplateCurrentEmployee currentEmployee)
    {
        // Presence of all three fields is checked before any length, so a blank name is reported
        // as missing rather than as too long.
        var normalizedStorageKey = NormalizeStorageKey(dto.StorageKey);
        if (normalizedStorageKey is null)
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.ValidationFailed("Storage key er påkrevd.");
        }

        var normalizedName = dto.Name?.Trim();
        if (string.IsNullOrWhiteSpace(normalizedName))
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.ValidationFailed("Navn er påkrevd.");
        }

        var normalizedPayloadJson = dto.PayloadJson?.Trim();
        if (string.IsNullOrWhiteSpace(normalizedPayloadJson))
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.ValidationFailed("PayloadJson er påkrevd.");
        }

        // The 150-character limits apply to the trimmed values, so surrounding spaces do not
        // count.
        if (normalizedStorageKey.Length > 150)
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.ValidationFailed("Storage key er for lang.");
        }

        if (normalizedName.Length > 150)
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.ValidationFailed("Navn er for langt.");
        }

        // A null Visibility becomes the enum's zero value, and a numeric value outside the enum is
        // rejected next.
        var resolvedVisibility = dto.Visibility.GetValueOrDefault();
        if (!Enum.IsDefined(resolvedVisibility))
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.ValidationFailed(
                "Ugyldig synlighet for visningsmal.");
        }

        // Each visibility needs its own permission flag: Shared uses CanShareGridViewTemplates,
        // Public uses CanPublishGridViewTemplates and ResearchGroup uses
        // CanShareGridViewTemplatesWithResearchGroup.
        if (resolvedVisibility == GridViewTemplateVisibilityDto.Shared && !currentEmployee.CanShareGridViewTemplates)
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.Unauthorized(
                "Du må ha en tildelt rolle for å dele visningsmaler.");
        }

        if (resolvedVisibility == GridViewTemplateVisibilityDto.Public && !currentEmployee.CanPublishGridViewTemplates)
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.Unauthorized(
                "Bare Administrator og SIC-medarbeider kan gjøre visningsmaler offentlige.");
        }

        if (resolvedVisibility == GridViewTemplateVisibilityDto.ResearchGroup &&
            !currentEmployee.CanShareGridViewTemplatesWithResearchGroup)
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.Unauthorized(
                "Bare forskningsledere kan dele visningsmaler med sine forskere.");
        }

        // The count is taken after normalization, so a list made only of blank entries fails the
        // Shared check.
        var normalizedSharedEmails = NormalizeSharedWithEmployeeEmails(dto.SharedWithEmployeeEmails);
        if (resolvedVisibility == GridViewTemplateVisibilityDto.Shared && normalizedSharedEmails.Count == 0)
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.ValidationFailed(
                "Du må oppgi minst én e-post for deling når synlighet er delt.");
        }

        // E-mails sent with any other visibility are dropped, so they never reach the lookup or
        // the result.
        if (resolvedVisibility != GridViewTemplateVisibilityDto.Shared)
        {
            normalizedSharedEmails.Clear();
        }

        // The payload is parsed only to prove it is valid JSON; the parsed document is disposed at
        // once and the trimmed text is what gets stored.
        try
        {
            using var payload = JsonDocument.Parse(normalizedPayloadJson);
        }
        catch (JsonException)
        {
            return GridViewTemplateMutationBuilder.NormalizationResult.ValidationFailed(
                "PayloadJson må være gyldig JSON.");
        }

        return GridViewTemplateMutationBuilder.NormalizationResult.Success(new GridViewTemplateNormalizedInput(
            normalizedStorageKey,
            normalizedName,
            normalizedPayloadJson,
            resolvedVisibility,
            normalizedSharedEmails));
    }

    /// <summary>
    /// Non-Shared visibilities skip the lookup and return an empty id list. For Shared, every
    /// normalized e-mail must match an active employee, and at least one match must be someone
    /// other than the owner.
    /// </summary>
    private static async Task<Result<IReadOnlyList<int>>> ResolveSharedEmployeeIdsAsync(
        IGridViewTemplateMutationFacts mutationFacts,
        int ownerEmployeeId,
        GridViewTemplateVisibilityDto visibility,
        IReadOnlyList<string> sharedWithEmployeeEmails,
        CancellationToken cancellationToken)
    {
        if (visibility != GridViewTemplateVisibilityDto.Shared)
        {
            return Result.Success<IReadOnlyList<int>>(Array.Empty<int>());
        }

        var activeEmployees = await mutationFacts.GetActiveEmployeesByNormalizedEmailAsync(
            sharedWithEmployeeEmails,
            cancellationToken);
        // Lookup is by normalized e-mail, so the set of found addresses is compared
        // case-insensitively against the already lower-cased input.
        var resolvedEmails = activeEmployees
            .Select(employee => employee.NormalizedEmail)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        var unresolvedEmails = sharedWithEmployeeEmails
            .Where(email => !resolvedEmails.Contains(email))
            .OrderBy(email => email, StringComparer.OrdinalIgnoreCase)
            .ToList();
        if (unresolvedEmails.Count > 0)
        {
            return Result.ValidationFailed<IReadOnlyList<int>>(
                $"Finner ikke aktive ansatte for e-post: {string.Join(", ", unresolvedEmails)}.");
        }

        // The owner's own id is removed. Example: owner 7 sharing only with their own address
        // gives employees [7], which filters to an empty list and fails below.
        var sharedEmployeeIds = activeEmployees
            .Select(employee => employee.Id)
            .Where(employeeId => employeeId != ownerEmployeeId)
            .Distinct()
            .ToList();
        if (sharedEmployeeIds.Count == 0)
        {
            return Result.ValidationFailed<IReadOnlyList<int>>(
                "Du må dele malen med minst én annen aktiv ansatt.");
        }

        return Result.Success<IReadOnlyList<int>>(sharedEmployeeIds);
    }

    /// <summary>
    /// Returns a new mutable list even for null or empty input, because NormalizeAndValidate may
    /// call Clear on it.
    /// </summary>
    private static List<string> NormalizeSharedWithEmployeeEmails(List<string>? emails)
    {
        if (emails is null || emails.Count == 0)
        {
            return new List<string>();
        }

        return emails
            .Select(NormalizeEmail)
            .Where(email => !string.IsNullOrWhiteSpace(email))
            .Select(email => email!)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(email => email, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Holds the trimmed and checked values between the two stages; SharedWithEmployeeEmails is
    /// empty unless Visibility is Shared.
    /// </summary>
    private sealed record GridViewTemplateNormalizedInput(
        string StorageKey,
        string Name,
        string PayloadJson,
        GridViewTemplateVisibilityDto Visibility,
        List<string> SharedWithEmployeeEmails);

    /// <summary>
    /// Wraps the Result factories so every validation step returns the same
    /// Result&lt;GridViewTemplateNormalizedInput&gt; type.
    /// </summary>
    private static class NormalizationResult
    {
        public static Result<GridViewTemplateNormalizedInput> Success(GridViewTemplateNormalizedInput input)
        {
            return Result.Success(input);
        }

        public static Result<GridViewTemplateNormalizedInput> Unauthorized(string message)
        {
            return Result.Unauthorized<GridViewTemplateNormalizedInput>(message);
        }

        public static Result<GridViewTemplateNormalizedInput> ValidationFailed(string message)
        {
            return Result.ValidationFailed<GridViewTemplateNormalizedInput>(message);
        }
    }
}

/// <summary>
/// Built by GridViewTemplateCurrentEmployeeResolver from the employee's roles; the three flags gate
/// Shared, ResearchGroup and Public visibility in NormalizeAndValidate.
/// </summary>
public sealed record GridViewTemplateCurrentEmployee(
    int Id,
    int? HeadOfResearchId,
    bool CanShareGridViewTemplates,
    bool CanShareGridViewTemplatesWithResearchGroup,
    bool CanPublishGridViewTemplates);
