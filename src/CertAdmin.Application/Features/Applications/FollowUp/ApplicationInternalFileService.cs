/*
 * Uploads and downloads internal working files attached to an application's follow-ups. An upload
 * resolves the current employee and asks the registration service whether that employee may
 * register a file against the expected workflow and follow-up versions. It then stores the content
 * under a newly generated key and registers it, deleting the stored object if registration fails.
 * A download resolves the reader's scope, looks up the file reference within that scope and
 * streams the file from storage with its stored name and content type.
 */
using CertAdmin.Application.Authentication;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Applications.Workflow;
using CertAdmin.Application.Storage;

namespace CertAdmin.Application.Features.Applications.FollowUp;

/// <summary>Where an internal working file of an application is stored; the caller's query finds it.</summary>
public sealed record InternalApplicationFileReference(string StoragePath, string FileName, string? ContentType);

/// <summary>
/// Internal working files on an application's follow-ups: uploads one (checked, stored, then registered on the
/// follow-up; the stored file is removed when the registration fails) and downloads one in the reader's scope.
/// </summary>
public sealed class ApplicationInternalFileService(
    IApplicationWorkflowAttachmentRegistration registration,
    IApplicationInternalFileQuery query,
    IFileStorageProvider storageProvider,
    ICurrentEmployeeResolver currentEmployeeResolver)
{
    public async Task<Result<ApplicationInternalAttachmentRegistrationResult>> UploadAsync(
        Guid applicationId,
        Guid followUpId,
        int expectedWorkflowVersion,
        int expectedFollowUpVersion,
        Stream content,
        string fileName,
        string contentType,
        long sizeBytes,
        CancellationToken cancellationToken = default)
    {
        var employee = await currentEmployeeResolver.ResolveCurrentEmployeeAsync(cancellationToken);
        if (employee is null)
        {
            return Result.Forbidden<ApplicationInternalAttachmentRegistrationResult>("Employee access is required.");
        }

        // The permission and version pre-check runs before anything is written to storage, so a
        // refused request never leaves a stored file behind; RegisterAsync is passed the same
        // expected versions again afterwards.
        if (await registration.CanRegisterAsync(applicationId, followUpId, employee.EmployeeId, expectedWorkflowVersion, expectedFollowUpVersion, cancellationToken)
            is Result.Failed refused)
        {
            return new Result<ApplicationInternalAttachmentRegistrationResult>.Failed(refused.Failure);
        }

        // The attachment id is created here because the storage key is derived from it, and the
        // same id goes into the registration record, tying the stored object to its row.
        var attachmentId = Guid.NewGuid();
        var storageKey = StorageKeyGenerator.GenerateApplicationInternalFileKey(applicationId, attachmentId, fileName);
        await storageProvider.UploadAsync(content, storageKey, contentType, cancellationToken: cancellationToken);
        var registered = await registration.RegisterAsync(
            applicationId, followUpId, employee.EmployeeId, expectedWorkflowVersion, expectedFollowUpVersion,
            new ApplicationInternalAttachmentRegistration(attachmentId, storageKey, fileName, contentType, sizeBytes, "Follow-up"),
            cancellationToken);
        if (registered is Result<ApplicationInternalAttachmentRegistrationResult>.Failed)
        {
            // CancellationToken.None keeps the cleanup from being abandoned when the caller's
            // token has already been cancelled.
            await storageProvider.DeleteIfExistsAsync(storageKey, CancellationToken.None);
        }

        return registered;
    }

    public async Task<Result<ApplicationAttachmentFile>> GetAsync(Guid applicationId, Guid attachmentId, CancellationToken cancellationToken = default)
    {
        var scope = await ApplicationReaderScope.ResolveAsync(currentEmployeeResolver, cancellationToken);
        if (scope is Result<ApplicationReadAccessScope>.Failed failed)
        {
            return new Result<ApplicationAttachmentFile>.Failed(failed.Failure);
        }

        // The reader's scope is handed to the query, and any null it returns is answered as
        // NotFound rather than Forbidden.
        var reference = await query.GetAsync(applicationId, attachmentId, scope.Value, cancellationToken);
        return reference is null
            ? Result.NotFound<ApplicationAttachmentFile>("Fant ikke vedlegget.")
            : Result.Success(new ApplicationAttachmentFile(
                await storageProvider.DownloadAsync(reference.StoragePath, cancellationToken), reference.FileName, reference.ContentType));
    }
}
