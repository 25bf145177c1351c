using System.ComponentModel.DataAnnotations;

namespace CertAdmin.Application.Features.ControlFees;

public class HistoricalControlFeeDto
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public int ControlFee { get; set; }
    /// <summary>
    /// One past control fee of a project, with the date it was valid until.
    /// </summary>
    public DateTime ValidToDate { get; set; }
}
