/*
 * Immutable record pairing an approval id and type with an optional holder id.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications.Workflow;

public sealed record ApplicationApprovalReference(
    int Id, ApprovalTypeId ApprovalTypeId, int? HolderId);
