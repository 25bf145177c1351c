/*
 * Holds an uploaded attachment's stream, file name and optional content type.
 */
namespace CertAdmin.Application.Features.Applications;

public sealed record ApplicationAttachmentFile(
    Stream Stream,
    string FileName,
    string? ContentType);
