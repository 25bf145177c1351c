/*
 * Mutable flat row for the per-manager follow-up overview, holding product, approval, project,
 * holder, manufacturer, type, officer and follow-up fields side by side, with IDs next to their
 * display names.
 */
using System;
using System.Collections.Generic;

namespace CertAdmin.Application.Features.FollowUps;

public class FollowUpOverviewRowDto
{
    /// <summary>
    /// FollowUpId and HasFollowUp are set independently; nothing in this class keeps them
    /// consistent.
    /// </summary>
    public int? FollowUpId { get; set; }

    public bool HasFollowUp { get; set; }

    public int ProductId { get; set; }

    public string ProductName { get; set; }

    public int ApprovalId { get; set; }

    public string? ApprovalTypeCode { get; set; }

    public string ApprovalNumber { get; set; }

    public string? ApprovalName { get; set; }

    public int? ProjectId { get; set; }

    public string? ProjectNumber { get; set; }

    public string? HolderName { get; set; }

    public int? ManufacturerId { get; set; }

    /// <summary>
    /// Starts as an empty list, so consumers get no null unless one is assigned.
    /// </summary>
    public List<FollowUpManufacturerOptionDto> ManufacturerOptions { get; set; } = [];

    public string? ManufacturerName { get; set; }

    public int? TypeId { get; set; }

    public string? TypeCode { get; set; }

    public string? TypeName { get; set; }

    public int? OfficerId { get; set; }

    public string? OfficerUserName { get; set; }

    public string? OfficerName { get; set; }

    public DateTime? PlannedDate { get; set; }

    public DateTime? DoneDate { get; set; }

    public DateTime? ReportDate { get; set; }

    /// <summary>
    /// Done is non-nullable and defaults to false, unlike the nullable dates around it.
    /// </summary>
    public bool Done { get; set; }

    public int? ResultId { get; set; }

    public string? ResultName { get; set; }

    public string? Comment { get; set; }
}
