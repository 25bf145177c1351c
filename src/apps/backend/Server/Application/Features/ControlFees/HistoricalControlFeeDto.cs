using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Serialization;

namespace CertAdmin.Application.Features.ControlFees;

public class HistoricalControlFeeDto
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public int ControlFee { get; set; }
    public DateTime ValidToDate { get; set; }
}
