/*
 * Carries one global search hit: its kind, a numeric id, and an optional title and subtitle for
 * display.
 */
namespace CertAdmin.Application.Features.Search;

public class GlobalSearchResultDto
{
    public GlobalSearchResultKind Kind { get; set; }
    public int Id { get; set; }
    public string? Title { get; set; }
    public string? Subtitle { get; set; }
}
