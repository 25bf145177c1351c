namespace CertAdmin.Domain.Utility;

public enum AccessRequestStatus
{
}
