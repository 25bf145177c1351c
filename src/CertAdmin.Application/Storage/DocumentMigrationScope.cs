/*
 * Migration scopes; All is 0, so it is the enum's default value.
 */
namespace CertAdmin.Application.Storage;

public enum DocumentMigrationScope
{
    All = 0,
    ApprovalDocuments = 1,
}
