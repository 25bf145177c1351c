/*
 * Holds one project's row in the control-costs report: holder, officer, control fee, comment and a
 * fee sum, with the approvals listed under it, each carrying a code, number, name and value.
 */
namespace CertAdmin.Application.Features.Reports;

public class ControlCostsApprovalItem
{
    public string Code { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public decimal Value { get; set; }
}

public class ControlCostsListItem
{
    public string ProjectNumber { get; set; }
    public string HolderName { get; set; }
    public string HolderContact { get; set; }
    public string Officer { get; set; }
    public decimal ControlFee { get; set; }
    public string Comment { get; set; }
    public decimal SumFees { get; set; }
    public IEnumerable<ControlCostsApprovalItem> Approvals { get; set; }
}
