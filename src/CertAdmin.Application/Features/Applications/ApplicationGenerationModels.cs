/*
 * Bundles a generated file's bytes with its file name and content type.
 */
namespace CertAdmin.Application.Features.Applications;

public sealed record ApplicationGeneratedFile(
    byte[] Content,
    string FileName,
    string ContentType);
