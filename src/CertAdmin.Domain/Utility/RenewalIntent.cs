/*
 * Only BeenInContactNotClear (1) is defined; ProductApproval holds the intent as nullable, so null
 * means no intent.
 */
namespace CertAdmin.Domain.Utility;

public enum RenewalIntent
{
    BeenInContactNotClear = 1
}
