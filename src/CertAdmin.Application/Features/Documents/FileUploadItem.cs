namespace CertAdmin.Application.Features.Documents;

/// <summary>
/// A file to upload: its content, name and content type.
/// </summary>
public sealed record FileUploadItem(Stream Content, string FileName, string ContentType);
