/*
 * Checks that files were given and that the approval's storage context exists, then hands the
 * files to the upload service. It supplies a key builder, per-file metadata and a callback that
 * writes the metadata through the repository. The list that call yields becomes the success value.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Storage;

namespace CertAdmin.Application.Features.Documents.PublishDocument;

/// <summary>
/// Publishes (or stages) an approval's download documents: uploads each file under the approval's storage
/// key, then records the files' metadata in one transaction. Gives what the metadata repository returns.
/// </summary>
public sealed class PublishDocumentUseCase(
    IApprovalDocumentStorageContextQuery storageContextQuery,
    FileUploadService fileUploadService,
    IPublishedDocumentMetadataRepository metadataRepository)
{
    public async Task<Result<IReadOnlyList<string>>> ExecuteAsync(
        int approvalId,
        IReadOnlyList<FileUploadItem> files,
        bool publish,
        CancellationToken cancellationToken)
    {
        // Null and empty lists both fail validation before the storage context is queried or
        // anything is uploaded.
        if (files is null || files.Count == 0)
        {
            return Result.ValidationFailed<IReadOnlyList<string>>("Velg minst én fil.");
        }

        // The context supplies the company id, company name and approval number that the key
        // builder combines with each file name, so a missing approval has to stop here as
        // NotFound.
        var context = await storageContextQuery.GetAsync(approvalId, cancellationToken);
        if (context is null)
        {
            return Result.NotFound<IReadOnlyList<string>>($"Fant ikke godkjenning med ID {approvalId}.");
        }

        // Each lambda ignores its first argument. The metadata tags each upload with the approval
        // id, formatted with the invariant culture, and with its file name. The last callback
        // passes publish through, so staging and publishing share this path.
        var published = await fileUploadService.ExecuteAsync(
            files,
            (_, file) => StorageKeyGenerator.GenerateApprovalDocumentKey(context.CompanyId, context.CompanyName, context.ApprovalNumber, file.FileName),
            (_, file) => new Dictionary<string, string>
            {
                ["ApprovalId"] = approvalId.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ["OriginalFileName"] = file.FileName
            },
            (uploaded, transactionCancellationToken) => metadataRepository.PublishAsync(
                approvalId,
                uploaded.Select(file => new PublishDownloadDocumentMetadata(file.FileName, file.StorageKey ?? string.Empty, file.FileData ?? [])).ToList(),
                publish,
                transactionCancellationToken),
            cancellationToken);
        return Result.Success(published);
    }
}
