/*
 * Query parameters for one page of the project list: search text, list type, paging, sort and
 * filters, plus optional CSV export options. Their limits are declared as data annotations on each
 * property.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Common.ListPages;

namespace CertAdmin.Application.Features.Projects;

public class ProjectListPageParams
{
    [StringLength(200)]
    public string? Search { get; set; }

    [EnumDataType(typeof(ProjectListType))]
    public ProjectListType Type { get; set; }

    /// <summary>
    /// Between 1 and 100 rows, 50 by default. PageIndex starts at zero.
    /// </summary>
    [Range(1, 100)]
    public int PageSize { get; set; } = 50;

    [Range(0, int.MaxValue)]
    public int PageIndex { get; set; }

    [EnumDataType(typeof(ProjectListSortField))]
    public ProjectListSortField SortField { get; set; }

    [EnumDataType(typeof(ListPageSortDirection))]
    public ListPageSortDirection SortDirection { get; set; }

    [NonNullCollection]
    public List<ProjectListFilter> Filters { get; set; } = [];

    public ListPageCsvExportOptions? CsvExport { get; set; }
}
