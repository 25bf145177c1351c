/*
 * Immutable positional records that bundle the inputs for creating follow-ups in bulk:
 * project-manager and existing-follow-up flags, per-approval schedule data with its products, and
 * nullable default result IDs keyed by integer.
 */
using System;
using System.Collections.Generic;

namespace CertAdmin.Application.Features.FollowUps;

public sealed record FollowUpCreateAllState(
    bool ProjectManagerExists,
    bool HasExistingFollowUps,
    IReadOnlyList<FollowUpScheduleApproval> Approvals,
    IReadOnlyDictionary<int, int?> DefaultResultIdsByType);

public sealed record FollowUpScheduleApproval(
    int ApprovalId,
    int? ProjectId,
    DateTime? IssuedDate,
    DateTime? CertificateExpirationDate,
    int InspectionFrequencyId,
    int InspectionFrequency,
    int InspectionInterval,
    int ControlFrequencyId,
    int ControlFrequency,
    int ControlInterval,
    IReadOnlyList<FollowUpScheduleProduct> Products);
