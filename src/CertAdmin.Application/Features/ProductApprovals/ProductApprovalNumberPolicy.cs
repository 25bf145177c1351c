/*
 * Classifies approval types for product approval numbering: five types are database-allocated, and
 * ND and CPR are supported as well.
 */
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals;

public static class ProductApprovalNumberPolicy
{
    public static bool IsDatabaseAllocated(ApprovalTypeId approvalTypeId) =>
        approvalTypeId is
            ApprovalTypeId.TE or
            ApprovalTypeId.VA or
            ApprovalTypeId.PRODUCT_SPEC or
            ApprovalTypeId.PRODUCT_VSK or
            ApprovalTypeId.PRODUCT_VURVL;

    public static bool IsSupportedProductApprovalType(ApprovalTypeId approvalTypeId) =>
        IsDatabaseAllocated(approvalTypeId) || approvalTypeId is ApprovalTypeId.ND or ApprovalTypeId.CPR;

    /// <summary>
    /// Null becomes empty and surrounding whitespace is removed; for example " AB12 " becomes
    /// "AB12".
    /// </summary>
    public static string Normalize(string? number) => (number ?? string.Empty).Trim();
}
