/*
 * PersonApplicationWorkflow.Start sets only Received or Approved; Received, at zero, is the
 * default.
 */
namespace CertAdmin.Domain.Utility;

public enum PersonApplicationStage
{
    Received,
    Approved,
    Rejected,
    SentToPublication,
    Published
}
