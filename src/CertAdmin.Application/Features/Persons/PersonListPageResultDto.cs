/*
 * One page of person rows plus total count, page index and size.
 */
namespace CertAdmin.Application.Features.Persons;

public class PersonListPageResultDto
{
    public List<PersonListPageDto> Rows { get; set; } = [];
    public int TotalCount { get; set; }
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
}
