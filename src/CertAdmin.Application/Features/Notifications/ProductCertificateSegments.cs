using CertAdmin.Application.Email;

using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.Notifications;

/// <summary>
/// Classifies product certificates into the expiry segments behind the product-certificate
/// notification templates.
/// </summary>
/// <remarks>
/// Each product group is mapped to its <see cref="ProductGroupDto.ParentId"/>, or to its own
/// <see cref="ProductGroupDto.Id"/> when it has no parent; segment membership is tested on those ids.
/// </remarks>
public static class ProductCertificateSegments
{
    /// <summary>
    /// Classifies an approval's product certificate into exactly one expiry segment.
    /// </summary>
    /// <param name="approval">The product approval whose certificate is classified.</param>
    /// <param name="options">The schedule membership source; the ladder/scaffold membership set wins.</param>
    /// <returns>
    /// <see cref="ProductCertificateSegment.LadderScaffold"/> when any product group's root is a configured
    /// ladder/scaffold group; otherwise <see cref="ProductCertificateSegment.Sanitary"/> when the product
    /// groups exist and all of their roots are configured sanitary groups; otherwise
    /// <see cref="ProductCertificateSegment.Other"/>.
    /// </returns>
    public static ProductCertificateSegment Classify(ProductApprovalDto approval, ProductGroupScheduleOptions options)
    {
        // A null ProductGroups counts as empty. Only one level is climbed: a grandchild keys on
        // its direct parent, not the top group. The set drops duplicates, e.g. groups {Id 5,
        // Parent 2} and {Id 7, Parent 2} give roots {2}.
        var rootIds = (approval.ProductGroups ?? [])
            .Select(productGroup => productGroup.ParentId ?? productGroup.Id)
            .ToHashSet();

        // Order matters: one ladder/scaffold root wins even when the other roots are sanitary. The
        // Count check is needed because All is true on an empty set. Without it, an approval with
        // no groups would be classed Sanitary instead of Other.
        return rootIds.Overlaps(options.LadderScaffoldRootGroupIds)
            ? ProductCertificateSegment.LadderScaffold
            : rootIds.Count > 0 && rootIds.All(options.SanitaryRootGroupIds.Contains)
                ? ProductCertificateSegment.Sanitary
                : ProductCertificateSegment.Other;
    }

    /// <summary>
    /// Narrows a product-certificate notification's approvals to a scheduled segment.
    /// </summary>
    /// <param name="approvals">The approvals fetched by the notification query for the batch cutoff date.</param>
    /// <param name="segment">
    /// The segment this batch sends to, or <see langword="null"/> for non-segmented batches which keep
    /// all the approvals.
    /// </param>
    /// <param name="options">The schedule membership source used for classification.</param>
    /// <returns>The approvals classified into <paramref name="segment"/>; all approvals when it is <see langword="null"/>.</returns>
    public static List<ProductApprovalDto> InSegment(IEnumerable<ProductApprovalDto> approvals, ProductCertificateSegment? segment, ProductGroupScheduleOptions options) =>
        segment is null
            ? [.. approvals]
            : [.. approvals.Where(approval => Classify(approval, options) == segment)];
}
