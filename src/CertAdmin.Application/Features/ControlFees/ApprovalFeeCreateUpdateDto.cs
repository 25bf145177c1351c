/*
 * Input for creating or updating an approval fee; ControlFeeMutationService validates it and then
 * passes it unchanged to the repository.
 */
using CertAdmin.Application.Features.Lookup;
using CertAdmin.Domain.Utility;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.ControlFees;

public class ApprovalFeeCreateUpdateDto
{
    /// <summary>
    /// Required never fails on a non-nullable enum, so the service separately rejects default or
    /// undefined values.
    /// </summary>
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
