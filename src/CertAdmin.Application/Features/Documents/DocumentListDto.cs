/*
 * Mutable row shape for one document: its id, file name, file type, file date and an optional
 * language.
 */
namespace CertAdmin.Application.Features.Documents;

public class DocumentListDto
{
    public int Id { get; set; }
    
    public string FileName { get; set; }
    
    public string FileType { get; set; }
    
    public DateTime FileDate { get; set; }
    
    public string? Language { get; set; }
}
