/*
 * Maps a file name's extension to a MIME content type, falling back to a generic binary type.
 */
using System.IO;

namespace CertAdmin.Application.Storage;

public static class FileContentType
{
    public static string FromFileName(string fileName)
    {
        // Lowercasing lets "Report.PDF" match ".pdf".
        var extension = Path.GetExtension(fileName).ToLowerInvariant();
        return extension switch
        {
            ".pdf" => "application/pdf",
            ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ".doc" => "application/msword",
            _ => "application/octet-stream"
        };
    }
}
