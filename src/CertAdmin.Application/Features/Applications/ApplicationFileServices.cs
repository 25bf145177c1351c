/*
 * Serves an application's attachment, signed contract, PDF summary and approval-form prefill, each
 * limited to what the signed-in reader may see. Every method first asks ApplicationReaderScope for
 * the reader's access scope and returns its failure unchanged if that fails. Otherwise it passes
 * the scope to a query, and a null from the query becomes NotFound. File bytes come from the
 * storage provider only after a reference or path has been found.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Storage;

namespace CertAdmin.Application.Features.Applications;

/// <summary>
/// Downloads an application's attachment and its signed contract, within the reader's scope.
/// </summary>
public sealed class ApplicationFileReadService(
    IApplicationFileReferenceQuery query,
    IFileStorageProvider storageProvider,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<Result<ApplicationAttachmentFile>> GetAttachmentAsync(Guid submissionId, Guid attachmentId, CancellationToken cancellationToken)
    {
        // A failure of Result<ApplicationReadAccessScope> cannot be returned as another result
        // type, so its ResultFailure is wrapped in a new Failed of this method's type.
        var scope = await ApplicationReaderScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (scope is Result<ApplicationReadAccessScope>.Failed failed)
        {
            return new Result<ApplicationAttachmentFile>.Failed(failed.Failure);
        }

        // scope.Value is read only past the failure check, where it cannot throw.
        var reference = await query.GetAttachmentAsync(submissionId, attachmentId, scope.Value, cancellationToken);
        // The download happens only on a found reference; the returned name and content type are
        // the stored ones, not derived from the path.
        return reference is null
            ? Result.NotFound<ApplicationAttachmentFile>("Fant ikke vedlegget.")
            : Result.Success(new ApplicationAttachmentFile(
                await storageProvider.DownloadAsync(reference.StoragePath, cancellationToken), reference.FileName, reference.ContentType));
    }

    public async Task<Result<ApplicationAttachmentFile>> GetContractAsync(Guid id, CancellationToken cancellationToken)
    {
        var scope = await ApplicationReaderScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (scope is Result<ApplicationReadAccessScope>.Failed failed)
        {
            return new Result<ApplicationAttachmentFile>.Failed(failed.Failure);
        }

        var path = await query.GetContractPathAsync(id, scope.Value, cancellationToken);
        // A null, empty or white-space path counts as no contract.
        if (string.IsNullOrWhiteSpace(path))
        {
            return Result.NotFound<ApplicationAttachmentFile>("Fant ikke kontrakten.");
        }

        // The download name is the path's last segment, and the content type is derived from that
        // name; a path ending in contract.pdf gives the name contract.pdf.
        var fileName = Path.GetFileName(path);
        return Result.Success(new ApplicationAttachmentFile(
            await storageProvider.DownloadAsync(path, cancellationToken), fileName, FileContentType.FromFileName(fileName)));
    }
}

/// <summary>
/// Exports an application's summary as PDF, within the reader's scope.
/// </summary>
public sealed class ApplicationExportService(
    IApplicationSubmissionQuery query,
    IApplicationSummaryPdfGenerator pdfGenerator,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<Result<ApplicationGeneratedFile>> ExportSummaryPdfAsync(Guid id, CancellationToken cancellationToken)
    {
        var scope = await ApplicationReaderScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (scope is Result<ApplicationReadAccessScope>.Failed failed)
        {
            return new Result<ApplicationGeneratedFile>.Failed(failed.Failure);
        }

        var detail = await query.GetAsync(id, scope.Value, cancellationToken);
        // The PDF is generated from the loaded detail; no storage read is involved.
        return detail is null
            ? Result.NotFound<ApplicationGeneratedFile>("The requested resource was not found.")
            : Result.Success(pdfGenerator.Generate(detail));
    }
}

/// <summary>
/// Prefills an approval form from an application: its data, with the applicant's company resolved by id or
/// organisation number and the discipline resolved by name.
/// </summary>
public sealed class ApplicationApprovalPrefillService(
    IApplicationApprovalPrefillQuery query,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<Result<ApplicationApprovalPrefillDto>> GetPrefillAsync(Guid id, CancellationToken cancellationToken)
    {
        var scope = await ApplicationReaderScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (scope is Result<ApplicationReadAccessScope>.Failed failed)
        {
            return new Result<ApplicationApprovalPrefillDto>.Failed(failed.Failure);
        }

        var source = await query.GetSourceAsync(id, scope.Value, cancellationToken);
        if (source is null)
        {
            return Result.NotFound<ApplicationApprovalPrefillDto>("The requested resource was not found.");
        }

        // Both the resolved company id and the organisation number are handed to the query for the
        // company lookup.
        var company = await query.ResolveCompanyAsync(source.ResolvedCompanyId, source.OrgNumber, cancellationToken);
        // A blank discipline name skips the lookup and leaves disciplineId null.
        var disciplineId = string.IsNullOrWhiteSpace(source.DisciplineName)
            ? null
            : await query.ResolveDisciplineIdByNameAsync(source.DisciplineName, cancellationToken);
        return Result.Success(new ApplicationApprovalPrefillDto(source, company, disciplineId));
    }
}

/// <summary>The signed-in reader's application scope.</summary>
internal static class ApplicationReaderScope
{
    internal static async Task<Result<ApplicationReadAccessScope>> ResolveAsync(
        ICurrentEmployeeResolver currentEmployeeResolver, CancellationToken cancellationToken)
    {
        // The resolver's failure is passed on as is; on success the scope is built from the
        // resolved employee.
        var resolution = await currentEmployeeResolver.ResolveCurrentEmployeeResultAsync(cancellationToken);
        return resolution is Result<CurrentEmployeeResolution>.Failed failed
            ? new Result<ApplicationReadAccessScope>.Failed(failed.Failure)
            : Result.Success(ApplicationReadAccessScope.For(resolution.Value.Employee));
    }
}
