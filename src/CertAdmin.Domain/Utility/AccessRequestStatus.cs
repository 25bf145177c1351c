namespace CertAdmin.Domain.Utility;

/// <summary>Where an access request stands: waiting for a decision (again, once reopened), approved or rejected.</summary>
public enum AccessRequestStatus
{
    Pending = 1,
    Approved = 2,
    Rejected = 3
}
