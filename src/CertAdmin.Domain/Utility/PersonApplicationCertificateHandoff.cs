namespace CertAdmin.Domain.Utility;

/// <summary>How an approved person application hands on its certificate: a new person approval, or one that exists.</summary>
public enum PersonApplicationCertificateHandoff
{
    NewCertificate,
    ExistingApproval
}
