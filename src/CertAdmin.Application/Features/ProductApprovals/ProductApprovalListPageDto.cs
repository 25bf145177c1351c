/*
 * One page of product approval list rows with the total row count and paging position.
 */
namespace CertAdmin.Application.Features.ProductApprovals;

public class ProductApprovalListPageDto
{
    public int TotalCount { get; set; }
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public List<ProductApprovalListDto> Rows { get; set; } = [];
}
