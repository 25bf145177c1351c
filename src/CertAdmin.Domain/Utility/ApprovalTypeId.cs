namespace CertAdmin.Domain.Utility;

/// <summary>
/// The approval types. The name sets come from different versions of the code; each name has its own value.
/// </summary>
public enum ApprovalTypeId
{
    Individual = 1,
    Special = 2,
    Experience = 3,
    SpecialHalf = 4,
    Occasional = 5,
    Monthly = 6,
    TechnicalApproval = 7,
    TechnicalDocumentation = 8,
    ProductCertificate = 9,
    EnvironmentCertificate = 10,
    CprCertificate = 11,
    Cpr = 12,
    MiljøSertifikat = 13,
    CreateSite = 14,
    TE = 15,
    VA = 16,
    PRODUCT_SPEC = 17,
    PRODUCT_VSK = 18,
    PRODUCT_VURVL = 19,
    ND = 20,
    CPR = 21,
    PS = 22,
    PV = 23,
    PI = 24,
    PD = 25,
    PTov = 26,
    PO = 27,
    PTo = 28,
    PSM = 29,
    PK = 30
}
