/*
 * Approval fee returned by create and update, carrying both the nested ApprovalType and its
 * ApprovalTypeId key, plus price code, fee, interval and description.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Features.Lookup;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ControlFees;

public class ApprovalFeeDto
{
    [Required] 
    public int Id { get; set; }
    public ApprovalTypeDto ApprovalType { get; set; } = null!;
    [Required] 
    public ApprovalTypeId ApprovalTypeId { get; set; }
    [Required] 
    public string PriceCode { get; set; } = null!;

    [Required] 
    public int Fee { get; set; }

    [Required] 
    public int Interval { get; set; }

    [Required] 
    public string Description { get; set; } = null!;
}
