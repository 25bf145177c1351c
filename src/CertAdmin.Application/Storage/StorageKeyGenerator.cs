/*
 * Builds object-storage keys for uploaded documents as slash-separated paths made of a company
 * folder, an approval folder and a file name made unique by a GUID prefix. Every public method
 * runs the caller's file name through the same sanitizer, and the approval keys also share the
 * company and approval segment builders. As a result, keys contain only ASCII letters, digits,
 * dots, underscores, hyphens and the slashes that the templates add.
 */
using System.Text.RegularExpressions;

namespace CertAdmin.Application.Storage;

public static partial class StorageKeyGenerator
{
    private const string CompaniesRoot = "companies";
    private const string UnassignedCompany = "unassigned";
    private const string NoApprovalNumberSegment = "no-number";

    public static string GenerateApprovalDocumentKey(
        int? companyId,
        string? companyName,
        string? approvalNumber,
        string fileName
    )
    {
        var companySegment = CompanySegment(companyId, companyName);
        var approvalSegment = ApprovalSegment(approvalNumber);
        var uniqueComponent = GenerateUniqueComponent();
        var safeName = SanitizeFileName(fileName);

        return $"{companySegment}/approvals/{approvalSegment}/documents/{uniqueComponent}_{safeName}";
    }

    public static string GenerateRevisionChecklistMessageFileKey(
        int? companyId,
        string? companyName,
        string? approvalNumber,
        int sectionId,
        string fileName
    )
    {
        var companySegment = CompanySegment(companyId, companyName);
        var approvalSegment = ApprovalSegment(approvalNumber);
        var uniqueComponent = GenerateUniqueComponent();
        var safeName = SanitizeFileName(fileName);

        return $"{companySegment}/approvals/{approvalSegment}/revision-checklist/sections/{sectionId}/{uniqueComponent}_{safeName}";
    }

    public static string GenerateProdocMatrixDocumentKey(int matrixId, string fileName)
    {
        var safeName = SanitizeFileName(fileName);
        var uniqueComponent = GenerateUniqueComponent();

        return $"prodoc-matrix/{matrixId}/{uniqueComponent}_{safeName}";
    }

    /// <summary>
    /// Unlike the other keys, this one is deterministic: the caller's attachment id serves as the
    /// unique prefix, so the same inputs always give the same key.
    /// </summary>
    public static string GenerateApplicationInternalFileKey(Guid applicationId, Guid attachmentId, string fileName)
    {
        return $"applications/{applicationId:N}/internal/{attachmentId:N}_{SanitizeFileName(fileName)}";
    }

    private static string GenerateUniqueComponent()
    {
        return Guid.NewGuid().ToString("N");
    }

    private static string CompanySegment(int? companyId, string? companyName)
    {
        // A missing, zero or negative id sends the file to the shared unassigned folder, whatever
        // the name is.
        if (!companyId.HasValue || companyId.Value <= 0)
        {
            return $"{CompaniesRoot}/{UnassignedCompany}";
        }

        // For example, id 42 with the name "Bygg & Co AS" gives "companies/ByggCoAS-42", and a
        // name with no ASCII letters or digits gives "companies/42".
        var safeCompanyName = NonAlphanumericRegex().Replace(companyName ?? string.Empty, string.Empty);
        if (safeCompanyName.Length > 60)
        {
            safeCompanyName = safeCompanyName[..60];
        }

        return safeCompanyName.Length == 0
            ? $"{CompaniesRoot}/{companyId.Value}"
            : $"{CompaniesRoot}/{safeCompanyName}-{companyId.Value}";
    }

    private static string ApprovalSegment(string? approvalNumber)
    {
        if (string.IsNullOrWhiteSpace(approvalNumber))
        {
            return NoApprovalNumberSegment;
        }

        // Spaces become underscores before other disallowed characters are dropped, so "TG 2345/A"
        // becomes "TG_2345A" and cannot add a path level.
        var safeApprovalNumber = InvalidCharsRegex().Replace(approvalNumber.Replace(' ', '_'), string.Empty);
        return safeApprovalNumber.Length == 0 ? NoApprovalNumberSegment : safeApprovalNumber;
    }

    private static string SanitizeFileName(string? fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            return "unnamed";
        }

        var safe = InvalidCharsRegex().Replace(fileName.Replace(' ', '_'), string.Empty);
        // Names are capped at 200 characters after cleaning, and the cut keeps the start, so a
        // long name loses its extension.
        if (safe.Length > 200)
        {
            safe = safe[..200];
        }

        return safe.Length == 0 ? "unnamed" : safe;
    }

    [GeneratedRegex("[^A-Za-z0-9._-]")]
    private static partial Regex InvalidCharsRegex();

    [GeneratedRegex("[^A-Za-z0-9]")]
    private static partial Regex NonAlphanumericRegex();
}
