namespace CertAdmin.Application.Features.RolePageSettings;

/// <summary>
/// The set of pages that can be selectively disabled per role via the
/// role-page-settings feature. Page IDs are stable, kebab-case strings used by
/// the frontend route guards - do not rename them without coordinating with the
/// frontend.
/// </summary>
public static class RolePageCatalog
{
    /// <summary>
    /// Every page constant must also appear in AllPageIds, or IsKnownPageId rejects it.
    /// </summary>
    public const string ProductApprovalsAll = "product-approvals-all";
    public const string ProductApprovalsTg = "product-approvals-tg";
    public const string ProductApprovalsPs = "product-approvals-ps";
    public const string ProductApprovalsEta = "product-approvals-eta";
    public const string ProductApprovalsCpr = "product-approvals-cpr";
    public const string ProductApprovalsNgs = "product-approvals-ngs";
    public const string ProductApprovalsEnvironmental = "product-approvals-environmental";
    public const string PersonApprovalsAll = "person-approvals-all";
    public const string PersonApprovalsCleaningQuality = "person-approvals-cleaning-quality";
    public const string PersonApprovalsMiniTreatmentPlants = "person-approvals-mini-treatment-plants";
    public const string PersonApprovalsRadonServices = "person-approvals-radon-services";

    /// <summary>Customers (companies) page.</summary>
    public const string CustomerCompanies = "customer-companies";

    /// <summary>Receivers (mottakere) page.</summary>
    public const string CustomerPeople = "customer-people";

    public const string Projects = "projects";

    /// <summary>Revision portfolio.</summary>
    public const string RevisionPortfolio = "revision-portfolio";

    /// <summary>Follow-up (Oppfølging) page.</summary>
    public const string FollowUps = "follow-ups";

    /// <summary>
    /// The frontend sees the string value, so these IDs begin with "applications-" even though the
    /// constant names do not.
    /// </summary>
    public const string ProductApplications = "applications-products";
    public const string PersonApplications = "applications-people";

    /// <summary>
    /// All report pages share the "reports-" prefix and each is a separate entry, so disabling one
    /// leaves the others visible.
    /// </summary>
    public const string ReportsHistoricalControlFees = "reports-historical-control-fees";
    public const string ReportsContractPending = "reports-contract-pending";
    public const string ReportsControlCosts = "reports-control-costs";
    public const string ReportsRenewalPending = "reports-renewal-pending";
    public const string ReportsValidApprovalsPerYear = "reports-valid-approvals-per-year";

    /// <summary>
    /// Roles whose page visibility is configurable.
    /// </summary>
    public static readonly IReadOnlyList<string> ConfigurableRoles =
    [
        "Prosjektleder",
        "Forskningsleder",
        "Personsertifisering",
    ];

    /// <summary>Every page ID the catalog knows about, in display order.</summary>
    public static readonly IReadOnlyList<string> AllPageIds =
    [
        ProductApprovalsAll,
        ProductApprovalsTg,
        ProductApprovalsPs,
        ProductApprovalsEta,
        ProductApprovalsCpr,
        ProductApprovalsNgs,
        ProductApprovalsEnvironmental,
        PersonApprovalsAll,
        PersonApprovalsCleaningQuality,
        PersonApprovalsMiniTreatmentPlants,
        PersonApprovalsRadonServices,
        CustomerCompanies,
        CustomerPeople,
        Projects,
        RevisionPortfolio,
        FollowUps,
        ProductApplications,
        PersonApplications,
        ReportsHistoricalControlFees,
        ReportsContractPending,
        ReportsControlCosts,
        ReportsRenewalPending,
        ReportsValidApprovalsPerYear,
    ];

    /// <summary>
    /// Role names match case-insensitively, so "prosjektleder" counts as configurable.
    /// </summary>
    public static bool IsConfigurableRole(string role) =>
        ConfigurableRoles.Contains(role, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Page IDs match exactly, including case, so "Projects" is not a known page.
    /// </summary>
    public static bool IsKnownPageId(string pageId) =>
        AllPageIds.Contains(pageId, StringComparer.Ordinal);
}
